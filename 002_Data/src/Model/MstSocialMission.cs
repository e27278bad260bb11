/*
 * Read-only wrapper over a social mission master row, exposing its title, description, button
 * text, URL and reward amount exactly as stored.
 */
using Data;
namespace Model
{
    public class MstSocialMission
    {
        Data.MstSocialMission data;

        public MstSocialMission(Data.MstSocialMission data)
        {
            this.data = data;
        }

        public int Id
        {
            get { return data.id; }
        }

        public string Title
        {
            get { return data.title; }
        }

        public string Description
        {
            get { return data.description; }
        }

        public string ButtonText
        {
            get { return data.buttonText; }
        }

        public string Url
        {
            get { return data.url; }
        }

        public int RewardAmount
        {
            get { return data.rewardAmount; }
        }
    }
}
