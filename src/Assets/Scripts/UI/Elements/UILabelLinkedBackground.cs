/*
 * Keeps a background sprite sized to its label: the gap between their widths, measured once in
 * Awake, is added to the label's printed width on each text change, and the result is rounded up
 * to an even number.
 */
using UnityEngine;

    [ExecuteInEditMode]
    public class UILabelLinkedBackground : MonoBehaviour
	{
		public UILabel Label;
		public UISprite Background;

        private BoxCollider2D blockingCollision;

		private float defaultBackgroundWidth;

		void Awake()
		{
			if (Label != null)
			{
				Label.OnTextChanged = delegate()
				{
					onTextChanged();
				};

				defaultBackgroundWidth = (Background.width - Label.printedSize.x);
			}

            blockingCollision = GetComponent<BoxCollider2D>();
        }

		private void onTextChanged()
		{
			int iRoundWidth = Mathf.RoundToInt(defaultBackgroundWidth + Label.printedSize.x);

			// For example, a gap of 20 and a printed width of 57.4 give 77, which becomes 78.
			if ((iRoundWidth & 1) == 1)
			{
				iRoundWidth += 1;
			}

			Background.width = iRoundWidth;

            if (blockingCollision != null && NGUITools.GetActive(this))
            {
                NGUITools.UpdateWidgetCollider(blockingCollision, true);
            }
        }
	}
