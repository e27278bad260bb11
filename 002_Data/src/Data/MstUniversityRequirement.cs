/*
 * One condition: a category compared against value using relationalOperator.
 */
namespace Data
{
    using Model;

    public struct MstUniversityRequirement
    {
        public Model.MstUniversityRequirement.Categories category;
        public Model.MstUniversityRequirement.RelationalOperators relationalOperator;
        public int value;
    }
}
