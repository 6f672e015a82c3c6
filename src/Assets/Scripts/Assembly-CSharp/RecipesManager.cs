/*
 * A lazily created singleton holds every recipe loaded through Useful.LoadUpdatableData. Load
 * rebuilds four lookups from the stream: by recipe ID, by recipe type, by resulting item ID, and,
 * for each ingredient, the other ingredients it shares a recipe with. Queries filter recipes by
 * the current player's access, game mode and platform. They can match an ingredient list to a
 * recipe and pick the recipe needing the fewest missing inventory items. Reload refreshes an
 * existing instance in place, so references taken from S remain the same object.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class RecipesManager : ISerializable
{
	private static RecipesManager instance = null;
	public static RecipesManager S
	{
		get
		{
			if (instance == null)
				createInstance ();
			return instance;
		}
	}

	public static void Reload()
	{
		if (instance != null)
			instance.LoadData ();
		else
			createInstance ();
	}

	/// <summary>
	/// Lets callers check for loaded data without triggering the load that S would start.
	/// </summary>
	public static bool IsInitialized
	{
		get{return instance != null;}
	}

	private static void createInstance()
	{
		instance = new RecipesManager ();
		instance.LoadData ();
	}

	private byte version;

	public Dictionary<int,RecipeData> RecipesMap = new Dictionary<int, RecipeData>();
	public Dictionary<RecipeData.Types,BetterList<RecipeData> > TypeRecipesMap =  new Dictionary<RecipeData.Types, BetterList<RecipeData> > ();
	public Dictionary<int,BetterList<RecipeData> > ItemRecipesMap =  new Dictionary<int, BetterList<RecipeData> >();
	/// <summary>
	/// For each ingredient ID, the set of other ingredient IDs that appear with it in at least one
	/// recipe; e.g. a recipe needing A, B and C adds B and C to A's set, never A itself.
	/// </summary>
	public Dictionary<int,HashSet<int> > IngredientsMap = new Dictionary<int, HashSet<int>> ();

	/// <summary>
	/// Returns null for an unknown recipe ID instead of throwing.
	/// </summary>
	public RecipeData this[int recipeID]
	{
		get
		{
			RecipeData recipeData = null;
			if (RecipesMap.TryGetValue(recipeID, out recipeData))
				return recipeData;
			else
				return null;
		}
	}

	protected bool LoadData()
	{
		return Useful.LoadUpdatableData<RecipesManager>("Recipes", "Data", this, 0.0);
	}

	/// <summary>
	/// Counts recipes that are not available by default, not hidden, allowed in the current game
	/// mode and platform, and not in the unlocked set; a null unlocked set counts every such
	/// recipe.
	/// </summary>
	public int GetHiddenRecipesCount()
	{
		int hiddenRecipesCount = 0;
		HashSet<int> learnedRecipesSet = GameSettings.S.GetUnlockedRecipeIDsSet ();
		foreach (var pair in RecipesMap) 
		{
			var recipe = pair.Value;
			if (!recipe.IsAvailableByDefault && !recipe.IsHidden && recipe.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode) && Useful.IsValidPlatform(recipe.PlatformType)) 
			{
				if (learnedRecipesSet == null || !learnedRecipesSet.Contains (pair.Key))
					++hiddenRecipesCount;
			}
		}
		return hiddenRecipesCount;
	}

	/// <summary>
	/// Counts recipes the player can access and that are flagged new. Recipes whose type maps to an
	/// item type count only once a construction recipe for that item type is accessible.
	/// </summary>
	public int GetNewRecipesCount()
	{
		int newRecipesCount = 0;
		var player = GameClient.player;
		foreach (var pair in RecipesMap) 
		{
			var recipe = pair.Value;
			if (player.CanPlayerAccessRecipe(recipe) && player.PlayerData.IsRecipeNew(recipe.ID))
			{
				var type = RecipeData.ConvertTypeToItemType(recipe.Type);
				if (type == Item.Types.UNKNOWN || isConstructionRecipeLearned(type))
					++newRecipesCount;
			}
		}
		return newRecipesCount;
	}

	/// <summary>
	/// True when an accessible CONSTRUCTION recipe yields a shop item of the given type. False when
	/// no construction recipes are loaded or the resulting item is not in any shop.
	/// </summary>
	private bool isConstructionRecipeLearned(Item.Types type)
	{
		BetterList<RecipeData> recipesByType = null;
		bool valueFound = TypeRecipesMap.TryGetValue(RecipeData.Types.CONSTRUCTION, out recipesByType);
		if (!valueFound)
			return false;

		var player = GameClient.player;
		var shopsManager = ShopsManager.S;
		
		for (int i = 0; i < recipesByType.size; ++i) 
		{
			var recipe = recipesByType.buffer[i];
			if (player.CanPlayerAccessRecipe(recipe))
			{
				var item = shopsManager.GetAnyShopItem(recipe.ResultingItemID);
				if (item != null && item.Type==type)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first matching recipe in dictionary order. The list must have as many entries as
	/// the recipe has required ingredients, and each listed ID must be required; amounts are not
	/// checked. Because only membership is tested, a list [A, A] matches a two-ingredient recipe
	/// needing A and B.
	/// </summary>
	public RecipeData FindRecipe(BetterList<int> ingredientIDsList, HashSet<RecipeData.Types> supportedRecipeTypesSet)
	{
		foreach (var kvPair in RecipesMap) 
		{
			if (kvPair.Value.IsHidden || !supportedRecipeTypesSet.Contains(kvPair.Value.Type) || kvPair.Value.RequiredIngredientsMap.Count != ingredientIDsList.size || !kvPair.Value.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode) || !Useful.IsValidPlatform(kvPair.Value.PlatformType))
				continue;
			
			bool recipeFound = true;
			for (int listIdx = 0; listIdx < ingredientIDsList.size; ++listIdx) 
			{
				int ingredientID = ingredientIDsList.buffer[listIdx];
				if (!kvPair.Value.RequiredIngredientsMap.ContainsKey(ingredientID)) 
				{
					recipeFound = false;
					break;
				}
			}

			if (recipeFound)
			{
				return kvPair.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Skips bonus recipes and ones the player cannot access; a null type set accepts any recipe
	/// type.
	/// </summary>
	public RecipeData FindRecipe(int resultingItemID, HashSet<RecipeData.Types> supportedRecipeTypesSet = null)
	{
		foreach (var kvPair in RecipesMap) 
		{
			if (kvPair.Value.ResultingItemID == resultingItemID && GameClient.player.CanPlayerAccessRecipe(kvPair.Value) && !kvPair.Value.IsBonusRecipe)
			{
				if (supportedRecipeTypesSet==null || supportedRecipeTypesSet.Contains(kvPair.Value.Type))
					return kvPair.Value;
			}
		}
		return null;
	}

	public void FindRecipes(int resultingItemID, HashSet<RecipeData.Types> supportedRecipeTypesSet, ref BetterList<RecipeData> recipesList)
	{
		// The list is cleared first, so on return it holds only this query's matches.
		recipesList.Clear ();
		foreach (var kvPair in RecipesMap) 
		{
			if (kvPair.Value.ResultingItemID == resultingItemID && GameClient.player.CanPlayerAccessRecipe(kvPair.Value) && !kvPair.Value.IsBonusRecipe)
			{
				if (supportedRecipeTypesSet==null || supportedRecipeTypesSet.Contains(kvPair.Value.Type))
					recipesList.Add(kvPair.Value);
			}
		}
	}

	/// <summary>
	/// Sums, per recipe, how many required items the inventory lacks and stops at the first recipe
	/// with none missing. Otherwise it keeps the recipe with the fewest missing, and earlier
	/// recipes win ties. E.g. need 3 of A with stacks of 2 and 2: 4 &gt;= 3, nothing missing; need
	/// 5 of B with none held: 5 missing. An empty list yields null.
	/// </summary>
	public RecipeData SelectOptimalRecipe(ref BetterList<RecipeData> recipesList)
	{
		RecipeData result = null;
		int resultMissingItemsCount = 0;
		for (int i = 0; i < recipesList.size; ++i) 
		{
			var recipe = recipesList [i];
			int missingItemsCount = 0;
			foreach (var pair in recipe.RequiredIngredientsMap) 
			{
				var items = GameClient.player.Inventory.GetItemsByID(pair.Key);
				if (items == null)
					missingItemsCount += pair.Value;
				else
				{
					int totalAmount = 0;
					for (int j = 0; j < items.Count; ++j) 
					{
						totalAmount += items[j].Amount;
						// Stops summing stacks once the required amount is reached.
						if (totalAmount >= pair.Value)
							break;
					}
					if (totalAmount < pair.Value)
						missingItemsCount += pair.Value - totalAmount;
				}
			}
			if (missingItemsCount == 0) 
			{
				result = recipe;
				break;
			}
			else if (result == null || missingItemsCount < resultMissingItemsCount)
			{
				result = recipe;
				resultMissingItemsCount = missingItemsCount;
			}
		}
		return result;
	}

	/// <summary>
	/// True if any recipe the player can access lists this item's ID as an ingredient.
	/// </summary>
	public bool IsItemARecipeIngredient(Item item)
	{
		foreach (var kvPair in RecipesMap) 
		{
			var recipe = kvPair.Value;

			if (!GameClient.player.CanPlayerAccessRecipe (recipe))
				continue;

			bool containsItem = false;
			foreach (var reqItemPair in recipe.RequiredIngredientsMap) 
			{
				if (reqItemPair.Key == item.ID)
				{
					containsItem = true;
					break;
				}
			}

			if (!containsItem)
				continue;

			return true;
		}
		return false;
	}

	#region ISerializable implementation

	public void Save (BinaryWriter writer)
	{
		writer.Write (version);

		// Only the count and each recipe are written, with no dictionary key; Load re-keys each
		// entry by recipe.ID.
		writer.Write(RecipesMap.Count);
		foreach (var kvPair in RecipesMap) 
		{
			kvPair.Value.Save(writer);
		}
	}

	public void Load (BinaryReader reader)
	{
		var loadedVersion = reader.ReadByte ();

		// All four maps are cleared so a reload does not mix old and new recipes.
		RecipesMap.Clear ();
		TypeRecipesMap.Clear ();
		ItemRecipesMap.Clear ();
		IngredientsMap.Clear ();

		int allCount = reader.ReadInt32();
		for (int i = 0; i < allCount; ++i) 
		{
			var recipe = new RecipeData ();
			recipe.Load (reader);
			// Dictionary.Add throws if two recipes share an ID.
			RecipesMap.Add (recipe.ID, recipe);

			BetterList<RecipeData> recipesByType = null;
			if (!TypeRecipesMap.TryGetValue (recipe.Type, out recipesByType)) 
			{
				recipesByType = new BetterList<RecipeData>();
				TypeRecipesMap.Add(recipe.Type, recipesByType);
			}

			BetterList<RecipeData> recipesByItem = null;
			if (!ItemRecipesMap.TryGetValue (recipe.ResultingItemID, out recipesByItem)) 
			{
				recipesByItem = new BetterList<RecipeData>();
				ItemRecipesMap.Add(recipe.ResultingItemID, recipesByItem);
			}

			foreach (var pair in recipe.RequiredIngredientsMap) 
			{
				int idx1 = pair.Key;
				HashSet<int> ings = null;
				if (!IngredientsMap.TryGetValue (idx1, out ings)) 
				{
					ings = new HashSet<int>();
					IngredientsMap.Add (idx1, ings);
				}
				foreach (var pair1 in recipe.RequiredIngredientsMap) 
				{
					int idx2 = pair1.Key;
					if (idx1 == idx2)
						continue;
					if (!ings.Contains(idx2))
						ings.Add(idx2);
				}
			}

			// Each recipe is appended to both its type list and its resulting-item list after the
			// ingredient sets are updated.
			recipesByType.Add(recipe);
			recipesByItem.Add(recipe);
		}
	}

	#endregion
}
