/*
 * Check button showing a character's localized name together with its strength, stamina, vitality
 * and max health.
 */
using UnityEngine;

public class UIPersonaButton : UICheckButton
{
	public UILabel				TitleLabel;
	public UILabel				DescriptionLabel;

	private CharacterDescription persona;

	public override bool Visible
	{
		get { return base.Visible; }
		set
		{
			if (base.Visible != value)
			{
				base.Visible = value;

				// Reads bVisible after the base setter has updated it.
				TitleLabel.Visible			= bVisible;
				DescriptionLabel.Visible	= bVisible;

				onVisibilityChange();
			}
		}
	}

	public CharacterDescription Persona
	{
		get { return persona; } 
		set 
		{
			// Updates only on change; the persona must not be null, since its ID and stats are
			// read.
			if (persona != value)
			{
				persona						= value;
				TitleLabel.text				= Locale.Instance.Get("Characters/" + CharactersIdentifiers.S.GetValue(persona.ID));
				DescriptionLabel.text		= "Strength: " + persona.Strength + "\nStamina: " + persona.Stamina + "\nVitality: " + persona.Vitality + "\nMax health: " + persona.MaxHealth;
			}
		}
	}
}
