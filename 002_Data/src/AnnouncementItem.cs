/*
 * Lays out one announcement row by stacking its parts downward along two separate offsets, one for
 * the image column and one for the text column. The row height is the taller of the two columns.
 * Initialize resets the offsets and runs the setup steps in a fixed order. Each step places its
 * object at its column's current offset and then advances that offset. The click handlers open the
 * announcement's URLs through Application.OpenURL.
 */
using System.Linq;
using UnityEngine;

public class AnnouncementItem : MonoBehaviour
{
        /// <summary>
        /// Pixel heights added to the offsets: LineHeight goes to both columns for the separator,
        /// ButtonHeight to the text column only, and BannerHeight to the image column only.
        /// </summary>
        const int LineHeight = 20;
        const int ButtonHeight = 50;
        const int BannerHeight = 390;
        private int height;
        /// <summary>
        /// Running downward offsets of the image column (left) and the text column (right). Each
        /// placed object gets y = -offset, then the offset grows by that object's height.
        /// </summary>
        private int left;
        private int right;
        protected AnnouncementModel model;

        [SerializeField]
        private GameObject lineTop;

        [SerializeField]
        private UILabel labelFor1Column;

        [SerializeField]
        private UILabel labelFor2Column;

        [SerializeField]
        private GameObject bannerPos;

        [SerializeField]
        private BannerLoader banner;

        [SerializeField]
        private BannerLoader kingTrendBanner;

        [SerializeField]
        private GameObject buttonPos;

        [SerializeField]
        private GameObject linkButton;

        [SerializeField]
        private GameObject eventButton;

        /// <summary>
        /// Returns the two-column label when an image is attached, matching what SetColumn
        /// activates, so SetLabel writes to the visible label.
        /// </summary>
        private UILabel Label
        {
                get
                {
                        if (model.IsAttachedImage)
                        {
                                return labelFor2Column;
                        }
                        return labelFor1Column;
                }
        }

        /// <summary>
        /// Rows below the first get a separator line, and both columns start one LineHeight lower.
        /// The top row has no line and starts at zero.
        /// </summary>
        private void SetTop(bool isTop)
        {
                if (!isTop)
                {
                        lineTop.SetActive(true);
                        right += LineHeight;
                        left += LineHeight;
                }
                else
                {
                        lineTop.SetActive(false);
                }
        }

        private void SetColumn()
        {
                if (model.IsAttachedImage)
                {
                        labelFor1Column.gameObject.SetActive(false);
                        labelFor2Column.gameObject.SetActive(true);
                        bannerPos.gameObject.SetActive(true);
                }
                else
                {
                        labelFor1Column.gameObject.SetActive(true);
                        labelFor2Column.gameObject.SetActive(false);
                        bannerPos.gameObject.SetActive(false);
                }
        }

        private void SetImage()
        {
                if (!model.IsAttachedImage)
                {
                        return;
                }
                banner.LoadImage(model.imagePath);
                var pos = bannerPos.transform.localPosition;
                pos.y = -left;
                bannerPos.transform.localPosition = pos;

                left += BannerHeight;
        }

        /// <summary>
        /// Shown only when the named roulette is in the active crystal roulette list, has its
        /// king-trend flag set and has a related event type other than 0. It never moves either
        /// offset, so it doesn't affect the row height.
        /// </summary>
        private void SetKingTrendBanner()
        {
                kingTrendBanner.gameObject.SetActive(false);

                if (model.oprRouletteId == null)
                {
                        return;
                }

                var oprRoulette = OprRoulette.ActiveCrystalRoulettes.Find(r => r.id == (int)model.oprRouletteId);
                if(oprRoulette == null)
                {
                        return;
                }

                if (oprRoulette.kingTrendFlg == false)
                {
                        return;
                }

                if (oprRoulette.relatedEvent.eventType == 0)
                {
                        return;
                }

                kingTrendBanner.gameObject.SetActive(true);
                kingTrendBanner.LoadImage(oprRoulette.relatedEvent.announcementBannerPath, false);
        }

        private void SetLabel()
        {
                Label.text = model.message;

                var pos = Label.transform.localPosition;
                pos.y = -right;
                Label.transform.localPosition = pos;

                // Advances by the label's reported height, so the link buttons are placed below
                // the message.
                right += Label.height;
        }

        /// <summary>
        /// The button strip appears when either kind of link exists. Each of the two buttons inside
        /// it is shown only for its own kind of link.
        /// </summary>
        private void SetLink()
        {
                if (!model.IsAttachedLink && !model.IsAttachedEventLink)
                {
                        buttonPos.gameObject.SetActive(false);
                        return;
                }

                buttonPos.gameObject.SetActive(true);
                var pos = buttonPos.transform.localPosition;
                pos.y = -right;
                buttonPos.transform.localPosition = pos;

                right += ButtonHeight;

                linkButton.SetActive(model.IsAttachedLink);
                eventButton.SetActive(model.IsAttachedEventLink);
        }

        /// <summary>
        /// Must run before Height is read. Example: a non-top row with an image, a 60-pixel label
        /// and a link gives left = 20 + 390 = 410 and right = 20 + 60 + 50 = 130, so Height is 410.
        /// The same row without an image or link gives left 20, right 80 and Height 80.
        /// </summary>
        public virtual void Initialize(AnnouncementModel model, bool isTop)
        {
                this.model = model;
                height = 0;
                left = 0;
                right = 0;
                SetTop(isTop);
                SetColumn();
                SetImage();
                SetKingTrendBanner();
                SetLabel();
                SetLink();
                height = Mathf.Max(left, right);
        }

        public int Height
        {
                get
                {
                        return height;
                }
        }

        public void OnLinkClick()
        {
                Application.OpenURL(model.htmlLink);
        }

        public void OnEventLinkClick()
        {
                // SettingView's user-code parameters are appended to eventUrl as a raw string
                // before the URL is opened.
                Application.OpenURL(model.eventUrl + SettingView.URLParamsUserCode());
        }
}
