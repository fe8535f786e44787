/*
 * Keeps two font sizes for a label and applies one of them to FontStyle depending on IsExpanded.
 * Changing a size only takes effect when it belongs to the current state. Example: with
 * ShrinkTextSize 14 and ExpandTextSize 20, the size is 14 while collapsed and becomes 20 after
 * IsExpanded is set true.
 */
using Gandalf.ViewModels.Common;

namespace Gandalf.ViewModels.Favorites
{
	public class ExpandLabelViewModel : LabelViewModel
	{
		private float _expandTextSize;
		private PelnoDor shrinkTextColor;
		private PelnoDor expandTextColor;
		private float _shrinkTextSize;
		private bool _isExpanded;

		public float ExpandTextSize
		{
			get => _expandTextSize;
			// The style is read, resized and assigned back so that the FontStyle setter runs; only
			// the expanded state picks up the new size.
			set
			{
				_expandTextSize = value;
				if (_isExpanded)
				{
					FontStyle style = FontStyle;
					style.Size = _expandTextSize;
					FontStyle = style;
				}
			}
		}

		public PelnoDor ShrinkTextColor 
		{ 
			get => shrinkTextColor; 
			set => shrinkTextColor = value; 
		}

		public PelnoDor ExpandTextColor 
		{ 
			get => expandTextColor; 
			set => expandTextColor = value; 
		}

		public float ShrinkTextSize
		{
			get => _shrinkTextSize;
			set
			{
				_shrinkTextSize = value;
				if (!_isExpanded)
				{
					FontStyle style = FontStyle;
					style.Size = _shrinkTextSize;
					FontStyle = style;
				}
			}
		}

		public bool IsExpanded
		{
			get => _isExpanded;
			set
			{
				// Setting the current value again returns early and leaves FontStyle untouched.
				if (_isExpanded == value)
				{
					return;
				}

				_isExpanded = value;

				FontStyle style = FontStyle;
				if (_isExpanded)
				{
					style.Size = ExpandTextSize;
				}
				else
				{
					style.Size = ShrinkTextSize;
				}

				FontStyle = style;
			}
		}
	}
}
