/*
 * Describes the four tutors, one per Categories value, and links each one to its avatar. Generate
 * builds them in a fixed order with name, description and text fetched through Localization at
 * call time, so it needs localization data ready. AvatarModel and CategoryToNPCAvatar both switch
 * on the category to pick the matching teacher from DummyAvatarModelFactory or DummyType.
 */
using System.Collections.Generic;


/// <summary>
/// 教官のためのModel
/// 教官を簡単に扱いたいので、教官ようにModelを作成している
/// 以下の機能をもっている
/// * 教官リストの取得
/// * 教官のの名前介助などの詳細項目
/// * 教官のAvatarModelやNPCDataのような実data
/// </summary>
namespace Model
{
    public class MstTutor
    {
        public enum Categories { Vitality, Intelligence, Charm, Tamamushi }
        /// <summary>
        /// Public mutable fields set in the constructor; the avatar properties read Category each
        /// time, so changing it changes the avatar they return.
        /// </summary>
        public Categories Category;
        public string Name;
        public string Description;
        public string Text;

        public MstTutor(Categories category, string name, string description, string text)
        {
            Category = category;
            Name = name;
            Description = description;
            Text = text;
        }

        public static List<MstTutor> Generate()
        {
            // Each call builds a new list of four new tutors, in the order Vitality, Intelligence,
            // Charm, Tamamushi.
            List<MstTutor> result = new List<MstTutor>();
            // Vitality
            result.Add(new MstTutor(Categories.Vitality, Localization.Get("Mst.Tutor.Name.Vitality"), Localization.Get("Mst.Tutor.Description.Vitality"), Localization.Get("Mst.Tutor.Text.Vitality")));
            // Intelligence
            result.Add(new MstTutor(Categories.Intelligence, Localization.Get("Mst.Tutor.Name.Intelligence"), Localization.Get("Mst.Tutor.Description.Intelligence"), Localization.Get("Mst.Tutor.Text.Intelligence")));
            // Charm
            result.Add(new MstTutor(Categories.Charm, Localization.Get("Mst.Tutor.Name.Charm"), Localization.Get("Mst.Tutor.Description.Charm"), Localization.Get("Mst.Tutor.Text.Charm")));
            // Tamamushi
            result.Add(new MstTutor(Categories.Tamamushi, Localization.Get("Mst.Tutor.Name.Tamamushi"), Localization.Get("Mst.Tutor.Description.Tamamushi"), Localization.Get("Mst.Tutor.Text.Tamamushi")));
            return result;
        }


        public DummyAvatarModel AvatarModel
        {
            get
            {
                // Calls the factory on every read; a value outside the four named categories
                // yields null.
                switch (Category)
                {
                    case Categories.Vitality:
                        return DummyAvatarModelFactory.PhysicalTeacher();
                    case Categories.Charm:
                        return DummyAvatarModelFactory.CharmTeacher();
                    case Categories.Intelligence:
                        return DummyAvatarModelFactory.BrainTeacher();
                    case Categories.Tamamushi:
                        return DummyAvatarModelFactory.AlmightyTeacher();
                    default:
                        return null;
                }
            }
        }

        public static DummyType CategoryToNPCAvatar(Categories category){
            // Same mapping as AvatarModel but to a DummyType; a category outside the four falls
            // back to Butler.
            switch (category)
            {
                case Categories.Vitality:
                    return DummyType.PhysicalTeacher;
                case Categories.Charm:
                    return DummyType.CharmTeacher;
                case Categories.Intelligence:
                    return DummyType.BrainTeacher;
                case Categories.Tamamushi:
                    return DummyType.AlmightyTeacher;
                default:
                    return DummyType.Butler;
            }
        }
    }

}
