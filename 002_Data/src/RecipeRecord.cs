/*
 * Marks, per recipe id, whether the recipe has been made; the lookup returns the first matching
 * row or null.
 */
using System.Linq;
using LocalDataBase;

public class RecipeRecord : SqliteRecodeBase<RecipeRecord>
{
	public int recipeId { get; set; }

	public bool created { get; set; }

	public static RecipeRecord FindByRecipeId(int recipeId)
	{
		return SqliteRecodeBase<RecipeRecord>.Table().Where((RecipeRecord r) => r.recipeId == recipeId).FirstOrDefault<RecipeRecord>();
	}
}
