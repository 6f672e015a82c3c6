/*
 * Models an artifact that applies a set of effect debuffs to the player while equipped and moves
 * through INACTIVE, BEING_ACTIVATED and ACTIVE states based on server time. The IsActive getter
 * also advances the state when the activation time has passed, and ActivationPrice and
 * GetCharacteristics read that state. Transmutation clones the artifact and upgrades each effect
 * with the matching effect of a second artifact. The new level of each effect comes from
 * DaFormula, and the price and activation time are rebuilt from the upgrade results. EffectsLevels
 * runs in parallel with MyEffects.DebuffsList by index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Debuffs;
using Shared;
using System.IO;

[Serializable]
public class ArtifactItem : Item
{
    public enum States
    {
        INACTIVE = 0,
        BEING_ACTIVATED = 1,
        ACTIVE = 2
    }

    /// <summary>
    /// Activation duration in seconds. It is compared with TotalSeconds, and the default 10800 is
    /// three hours.
    /// </summary>
    public float ActivationPeriod = 10800f;
    public float ActivationSpeedupPricePerMinute = 1f;
    /// <summary>
    /// Point in server time when an activation in progress completes. It is only saved and loaded
    /// while State is BEING_ACTIVATED.
    /// </summary>
    public DateTime ActivationTime;

    /// <summary>
    /// Squared distances, so 50*50 means 2500, a distance of 50 units.
    /// </summary>
    public float AnomalyFeelingMaxSqrDistance = 50*50;

    public float AnomalyFeelingMinSqrDistance = 1;

    /// <summary>
    /// Kept out of [Serializable] serialization and not written by Save either.
    /// </summary>
    [NonSerialized]
    public float CurrentReactionState;

    public int Enchantments;

    public IndependentDebuffsManager MyEffects = new IndependentDebuffsManager();

    /// <summary>
    /// One level per effect, indexed like MyEffects.DebuffsList.
    /// </summary>
    public List<float> EffectsLevels = new List<float>();

    /// <summary>
    /// Debuffs returned by ApplyDebuffs on Equip. It stays null until the artifact is first
    /// equipped.
    /// </summary>
    protected List<BaseDebuff> AppliedDebuffs;
    private byte innerVersion;

    public States State = States.ACTIVE;

    public DebuffSource source = DebuffSource.INDEPENDENT;

    public ArtifactItem() : base() { }

    public ArtifactItem(Types type, int typeIndex = 0) : base(type, typeIndex) { }

    public bool IsActive
    {
        get
        {
            // Reading this property can change State from BEING_ACTIVATED to ACTIVE once server
            // time reaches ActivationTime.
            if (State == States.BEING_ACTIVATED && ServerTime.S.DateTime >= ActivationTime)
                State = States.ACTIVE;
            return State == States.ACTIVE;
        }
    }

    public override long ActivationPrice
    {
        get
        {
            long price = 0;
            if (!IsActive)
            {
                switch (State)
                {
                    case States.BEING_ACTIVATED:
                        // Charges each started minute that remains. At 1 per minute with 12.3
                        // minutes left, the price is ceil(12.3) = 13.
                        price = (long)Math.Ceiling(ActivationSpeedupPricePerMinute * (ActivationTime - ServerTime.S.DateTime).TotalMinutes);
                        break;

                    case States.INACTIVE:
                        // Integer division, so a BasePrice of 155 gives 15.
                        price = BasePrice / 10;
                        break;
                }
            }
            return price;
        }
    }

    protected override Item cloneItem()
    {
        ArtifactItem item = new ArtifactItem();
        item.ActivationPeriod = ActivationPeriod;
        item.ActivationSpeedupPricePerMinute = ActivationSpeedupPricePerMinute;
        item.State = State;
		item.ActivationTime = ActivationTime;
        item.MyEffects = MyEffects.Clone();
        item.source = source;
        // The cloned effects are pointed at the copied source in the same way Equip and Load do
        // it.
        item.MyEffects.SetDamageSource(source, DeathReason.SUICIDE);
        item.EffectsLevels.AddRange(EffectsLevels);
        item.Enchantments = Enchantments;

        return item;
    }

    public override void CheckIfExpired()
    {
        base.CheckIfExpired();
        // An expired artifact that still has activations left returns to needing activation, where
        // it can be recharged.
        if (HasExpired && ActivationsCount > 0)
        {
            ResetActivation();
            RequiresActivation = true;
        }
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		// Expiration is shown only for an artifact that does not need activation.
		if (!RequiresActivation)
		{
			AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		}
        if (RequiresActivation)
        {
            var characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get(ActivationsCount == 0 ? "UI/RequiresActivation" : "UI/RequiresRecharge");
            characteristicsList.Add(characteristic);

            if (ActivationsCount > 0)
            {
                var characteristic2 = new ItemCharacteristic();
                characteristic2.Title = Locale.Instance.Get("UI/RechargesCount");
                // Shows the recharges left after the current one, so an ActivationsCount of 3
                // shows 2.
                characteristic2.Value = (ActivationsCount - 1).ToString();
                characteristicsList.Add(characteristic2);
            }
        }

        switch (State)
        {
            case States.ACTIVE:
                MyEffects.GetCharacteristics(ref characteristicsList);
                break;
            case States.INACTIVE:
            case States.BEING_ACTIVATED:
                {
                    // State 0 is INACTIVE, which shows the full period. BEING_ACTIVATED shows the
                    // seconds left until ActivationTime.
                    var timeLeft = (int)State == 0 ? ActivationPeriod : (float)(ActivationTime - ServerTime.S.DateTime).TotalSeconds;
                    var characteristic = new ItemCharacteristic();
                    characteristic.Title = Locale.Instance.Get("UI/Characteristics/TimeBeforeActivation");
                    characteristic.Value = DayController.RSecondsToString(timeLeft);
                    characteristic.OldValue = string.Empty;
                    characteristicsList.Add(characteristic);

                    if (State == States.BEING_ACTIVATED)
                        MyEffects.GetCharacteristics(ref characteristicsList);
                }
                break;
        }

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    /// <summary>
    /// Previews a transmutation with anotherArtifact without changing either artifact. Every effect
    /// must be a TimeDependentDebuff, because the cast throws otherwise.
    /// </summary>
    public void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, ArtifactItem anotherArtifact)
    {
        for (int i = 0; i < MyEffects.DebuffsList.Count; i++)
        {
            TimeDependentDebuff debuff = (TimeDependentDebuff)(MyEffects.DebuffsList[i]);
            DebuffType Type = debuff.type;
            DamageType Dtype = debuff.type == DebuffType.RESISTANCE ? ((ResistanceDownDebuff)debuff).ResistType : DamageType.NOTYPE;

            IndependentDebuffsManager anotherArt = anotherArtifact.MyEffects;
            var index = 0;
            // Looks for the other artifact's effect with the same debuff type and, for
            // resistances, the same damage type. index receives its position, which is used to
            // read the other artifact's EffectsLevels.
            var anotherDebuff = (TimeDependentDebuff)anotherArt.FindDebuffByType(Type, Dtype, ref index);
            // Remembers the list size before the effect adds its rows, so the first row it added
            // can be given the transmutation data.
            int firstAddedIndex = characteristicsList.size;
            if (anotherDebuff!=null)
            {
                var value = DaFormula(EffectsLevels[i], anotherArtifact.EffectsLevels[index]);
                // The amount is computed on a clone, because GetStatMulAndUpdate updates the
                // debuff it is given, while UpgradeItem calls it on the real one.
                BaseDebuff debuff2 = debuff.Clone();
                SingleSkillDescription stat = new SingleSkillDescription(Type, Dtype);
                var amount = stat.GetStatMulAndUpdate(debuff2, ref value).Amount;
                debuff.GetTransmutationCharacteristics(ref characteristicsList, amount);
                if (firstAddedIndex < characteristicsList.size)
                {
                    ItemCharacteristic characteristic = characteristicsList[firstAddedIndex];
                    characteristic.TransData = AllArtifactsStats.S.TransmutationDataFromAmounts(stat.Stat, EffectsLevels[i], value);
                    characteristicsList[firstAddedIndex] = characteristic;
                }
            }
            else
            {
                debuff.GetTransmutationCharacteristics(ref characteristicsList, null);
                if (firstAddedIndex < characteristicsList.size)
                {
                    SingleSkillDescription stat = new SingleSkillDescription(Type, Dtype);
                    ItemCharacteristic characteristic = characteristicsList[firstAddedIndex];
                    // An effect with no match keeps its own level as both the old and the new
                    // value.
                    characteristic.TransData = AllArtifactsStats.S.TransmutationDataFromAmounts(stat.Stat, EffectsLevels[i], EffectsLevels[i]);
                    characteristicsList[firstAddedIndex] = characteristic;
                }
            }
        }
    }

    public override void Equip()
    {
        base.Equip();
        if (UIWindowsManager.TopWindow != null || UIWindowsManager.IsAnimating || !UIWindowsManager.IsStackEmpty)
        {
            FPSPlayer.AreDebuffPopupsBlocked = true;
        }
        MyEffects.SetDamageSource(source, DeathReason.SUICIDE);
        // The applied debuffs are kept so that UnEquip can clear the same instances.
        AppliedDebuffs = MyEffects.ApplyDebuffs(GameClient.player.PlayerData);
        foreach (var debuff in AppliedDebuffs)
        {
            ((TimeDependentDebuff)debuff).LastingForever = true;
        }
        FPSPlayer.AreDebuffPopupsBlocked = false;
    }

    public override void UnEquip()
    {
        base.UnEquip();
        if (AppliedDebuffs!=null) {
            if (UIWindowsManager.TopWindow != null || UIWindowsManager.IsAnimating || !UIWindowsManager.IsStackEmpty)
            {
                FPSPlayer.AreDebuffPopupsBlocked = true;
            }
            foreach (var debuff in AppliedDebuffs)
            {
                ((TimeDependentDebuff)debuff).LastingForever = false;
                debuff.Clear(GameClient.player.PlayerData);
                debuff.isActive = false;
            }
            FPSPlayer.AreDebuffPopupsBlocked = false;
        }
    }
    /// <summary>
    /// Combines two effect levels. A positive level of the other artifact adds a fifth of it and a
    /// negative one adds a tenth, so 10 and 5 give 11, and 10 and -5 give 9.5.
    /// </summary>
    public float DaFormula(float a, float b)
    {

        float arg = b < 0 ? 0.1f : 0.2f; //формула. 
        return a + arg * b;
    }

    /// <summary>
    /// Upgrades effect num in place when anotherArtifact has the matching effect, and does nothing
    /// otherwise. GetStatMulAndUpdate may adjust value through ref before it is stored.
    /// </summary>
    public void UpgradeItem(int num, ArtifactItem another)
    {
        TimeDependentDebuff debuff = (TimeDependentDebuff)(MyEffects.DebuffsList[num]);
        DebuffType Type = debuff.type;
        DamageType Dtype = debuff.type == DebuffType.RESISTANCE ? ((ResistanceDownDebuff)debuff).ResistType : DamageType.NOTYPE;

        int index = 0;
        var debuff2 = (TimeDependentDebuff)(another.MyEffects.FindDebuffByType(Type, Dtype, ref index));
        if (debuff2!=null)
        { 
            //forumla:baseamount + 0.2*anotheramount//0.1 если anotheramount < 0

            var value = DaFormula(EffectsLevels[num], another.EffectsLevels[index]); //формула.
            var stat = new SingleSkillDescription(Type, Dtype);
            var lvl = stat.GetStatMulAndUpdate(debuff, ref value);
            EffectsLevels[num] = value;
            BasePrice += lvl.Price;
            ActivationPeriod += lvl.ATime;
        }
    }

    public ArtifactItem Transmutate(ArtifactItem anotherArtifact)
    {
        ArtifactItem clone = (ArtifactItem)this.Clone();
        // Price and activation period are zeroed so that they are rebuilt only from the Price and
        // ATime each upgraded effect adds. Effects without a match add nothing.
        clone.BasePrice = 0;
        clone.ActivationPeriod = 0;
        for (int i  = 0; i < MyEffects.DebuffsList.Count;i++)
            clone.UpgradeItem(i, anotherArtifact);

        // Counts how many times this artifact has been transmuted.
        clone.Enchantments++;
        return clone;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(innerVersion);
        writer.Write((byte)State);
        // ActivationTime is written only while activation is in progress, and Load reads it under
        // the same condition, so both checks must stay in step.
        if (State == States.BEING_ACTIVATED)
            writer.Write(ActivationTime.Ticks);
        writer.Write(ActivationPeriod);
        writer.Write((int)source);

        MyEffects.SaveToFile(writer);
        writer.Write(Enchantments);
        int count = EffectsLevels.Count;
        writer.Write(count);
        for(int i=0;i<count;i++)
        {
            writer.Write(EffectsLevels[i]);
        }
        writer.Write(AnomalyFeelingMaxSqrDistance);
        writer.Write(AnomalyFeelingMinSqrDistance);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte innerVersion = reader.ReadByte();
        State = (States)reader.ReadByte();
        if (State == States.BEING_ACTIVATED)
        {
            long ticks = reader.ReadInt64();
            ActivationTime = new DateTime(ticks);
        }
        ActivationPeriod = reader.ReadSingle();
        source = (DebuffSource)reader.ReadInt32();
            
        MyEffects.LoadFromFile(reader);
        // The loaded effects get their damage source reapplied, as Clone and Equip do.
        MyEffects.SetDamageSource(source, DeathReason.SUICIDE);
        Enchantments = reader.ReadInt32();
        int count = reader.ReadInt32();
        for(int i=0;i<count;i++)
        {
            EffectsLevels.Add(reader.ReadSingle());
        }
        AnomalyFeelingMaxSqrDistance = reader.ReadSingle();
        AnomalyFeelingMinSqrDistance = reader.ReadSingle();
    }
}
