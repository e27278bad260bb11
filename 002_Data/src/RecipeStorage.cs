/*
 * Tracks which recipes are new to the player. Restore adds a created=false record for each of a
 * level's recipes that has none. CreateRecords repeats that across the levels gained. UpdateRecord
 * sets created, and IsNewRecipe reports records that are still false.
 */
using System.Collections.Generic;
using LocalDataBase;
using SQLite4Unity3d;
using UniLinq;

public class RecipeStorage : BaseSQLiteStorage<RecipeRecord>
{
    public static void Restore(int userLevel)
	{
        Transaction.Execute(delegate
        {
            List<MstItemRecipe> allRecipes = MstItemRecipe.FindAllRecipeByRequiredLevel(userLevel);
			TableQuery<int> recordIds = RecipeRecord.Table().Select((RecipeRecord r) => r.recipeId);
			// Skipping ids that already have records keeps an existing created=true from being
			// reset.
			allRecipes = allRecipes.Where((MstItemRecipe r) => !recordIds.Contains(r.Id)).ToList<MstItemRecipe>();
            using (List<MstItemRecipe>.Enumerator enumerator = allRecipes.GetEnumerator())
			{
				
				while (enumerator.MoveNext())
				{
					MstItemRecipe recipe = enumerator.Current;
					RecipeRecord recipeRecord = RecipeStorage.FindOrCreate(recipe.Id);
					recipeRecord.created = false;
					recipeRecord.Save();
				}
				
			}
		}, null);
	}

	public static void CreateRecords(int beforeLevel, int afterLevel)
	{
        Transaction.Execute(delegate
        {
			// Levels run from beforeLevel+1 through afterLevel: 3 to 5 restores levels 4 and 5,
			// and afterLevel <= beforeLevel does nothing.
			for (var i=beforeLevel+1; i <= afterLevel; i++)
			{
                RecipeStorage.Restore(i);
            }
		}, null);
	}

	public static void UpdateRecord(MstItemRecipe recipe)
	{
		RecipeRecord recipeRecord = RecipeStorage.FindOrCreate(recipe.Id);
		recipeRecord.created = true;
		recipeRecord.Save();
	}

	public static bool IsNewRecipe(MstItemRecipe recipe)
	{
		// A recipe with no record is not new, and no record is created here, because FindOrCreate
		// only runs after the lookup has found one.
		return !(RecipeRecord.FindByRecipeId(recipe.Id) == null) && !RecipeStorage.FindOrCreate(recipe.Id).created;
	}

	public static RecipeRecord FindOrCreate(int recipeId)
	{
		RecipeRecord recipeRecord = RecipeRecord.FindByRecipeId(recipeId);
		if (recipeRecord == null)
		{
			recipeRecord = RecipeRecord.Create();
		}
		recipeRecord.recipeId = recipeId;
		return recipeRecord;
	}
}
