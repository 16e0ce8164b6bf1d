/*
 * Base for popups: optional title, message, sub-message and title icon, plus lists of okay and
 * cancel buttons that are updated together. Awake fills the message from the text table key in
 * initTextPath, so a message set later replaces it. The label setters skip missing labels, so a
 * popup prefab may leave any of them unassigned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PopupView : ViewBase
    {
        [SerializeField] protected UILabel2 titleLabel;
        [SerializeField] protected UILabel2 messageLabel;
        [SerializeField] protected UILabel2 subMessageLabel;
        [SerializeField] protected UISprite titleIconSprite;

        //Argument 1 : TABLE Key
        [SerializeField] private string initTextPath;

        /// <summary>
        /// Every button in a list gets the same text or visibility; an empty list makes those
        /// setters do nothing.
        /// </summary>
        [SerializeField] protected List<Transform> cancelButtons = new List<Transform>();
        [SerializeField] protected List<Transform> okayButtons = new List<Transform>();

        private void Awake()
        {
            // Runs when the object awakes, before any later SetMessage call can replace the text.
            SetMessage(TextManager.Instance[initTextPath]);
        }

        /// <summary>
        /// Empty hooks; subclasses override whichever overload fits their style argument.
        /// </summary>
        public virtual void ShowStyle(int type)
        {
        }

        public virtual void ShowStyle(AlertPopupType type)
        {
        }

        public void SetTitle(string value)
        {
            if (titleLabel != null)
                titleLabel.text = value;
        }

        public void SetTitleVisibility(bool show)
        {
        }

        public void SetMessage(string value)
        {
            if (messageLabel != null) messageLabel.text = value;
        }

        public void SetSubMessage(string value)
        {
            if (subMessageLabel != null) subMessageLabel.text = value;
        }

        public void SetContentVisibility(bool show)
        {
        }

        public void SetOkayButtonText(string value)
        {
            foreach (var okayButton in okayButtons)
            {
                SetButtonText(okayButton, value);
            }
        }

        public void SetOkayButtonVisibility(bool show)
        {
            foreach (var okayButton in okayButtons)
            {
                SetButtonVisibility(okayButton, show);
            }
        }

        public void SetCancelButtonText(string value)
        {
            foreach (var cancelButton in cancelButtons)
            {
                SetButtonText(cancelButton, value);
            }
        }

        public void SetCancelButtonVisibility(bool show)
        {
            foreach (var cancelButton in cancelButtons)
            {
                SetButtonVisibility(cancelButton, show);
            }
        }

        public void SetTitleIconSprite(string value)
        {
            if (titleIconSprite != null)
            {
                titleIconSprite.spriteName = value;
                // Resizes the sprite to its native pixel size after the name change, so a new icon
                // is not kept at the previous icon's size.
                titleIconSprite.MakePixelPerfect();
            }
        }
    }
}
