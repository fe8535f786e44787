/*
 * Picks one of five square drawable variants by on-screen size. OnMeasure snaps the reported size
 * to the predefined square nearest the spec size. OnLayout recomputes the nearest variant from the
 * actual bounds and reloads the image when the chosen index changes. The drawable name is the
 * trimmed ImageBaseName plus that variant's suffix, and no image loads before the first layout
 * sets currentIndex.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content.Resources;

using Gandalf.Droid.Extensions;

using Resources = Android.Content.Res.Resources;

namespace Gandalf.Droid.Areas.Home.Cards.CardCenter
{
    public class ScalingImageView : ImageView
	{
		private string imageBaseName = string.Empty;
		private List<ImageDefinition> definitions;
		/// <summary>
		/// Index of the variant in use; -1 until the first layout.
		/// </summary>
		private int currentIndex = -1;

		public ScalingImageView( Context context ) : base( context )
		{
			Initialize();
		}

		public ScalingImageView( Context context, IAttributeSet attrs ) : base( context, attrs )
		{
			Initialize();
		}

		public ScalingImageView( Context context, IAttributeSet attrs, int defStyle ) : base( context, attrs, defStyle )
		{
			Initialize();
		}

		// public methods
		public string ImageBaseName
		{
			get { return imageBaseName; }

			set
			{
				// Example: "card_mute_l" becomes "card_mute". A null value or one of two
				// characters or fewer becomes empty, which ReloadImage treats as nothing to load.
				var newValue = value != null && value.Length > 2 ? value.Substring( 0, value.Length - 2 ) : string.Empty;

				if( imageBaseName != newValue )
				{
					imageBaseName = newValue;
					ReloadImage();
				}
			}
		}

		// private methods
		private void Initialize()
		{
			// Ordered from largest to smallest; on a tie, the strict comparison in
			// GetImageDefinitionIndex keeps the larger variant.
			definitions = new List<ImageDefinition>
			{
				new ImageDefinition { Name = "_l", Size = new Rect( 0, 0, this.Context.GetPxValue( 130 ), this.Context.GetPxValue( 130 ) ) },
				new ImageDefinition { Name = "_m", Size = new Rect( 0, 0, this.Context.GetPxValue( 105 ), this.Context.GetPxValue( 105 ) ) },
				new ImageDefinition { Name = "_s", Size = new Rect( 0, 0, this.Context.GetPxValue( 85 ), this.Context.GetPxValue( 85 ) ) },
				new ImageDefinition { Name = "_ss", Size = new Rect( 0, 0, this.Context.GetPxValue( 60 ), this.Context.GetPxValue( 60 ) ) },
				new ImageDefinition { Name = "_vs", Size = new Rect( 0, 0, this.Context.GetPxValue( 50 ), this.Context.GetPxValue( 50 ) ) },
			};
		}

		protected override void OnLayout( bool changed, int left, int top, int right, int bottom )
		{
			base.OnLayout( changed, left, top, right, bottom );

			if( ValidateSize( right - left, bottom - top ) )
				ReloadImage();
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// Ignores the spec modes, so the result can exceed the limit. Example at density 1:
			// 240x160 snaps to 130x130, and 100x100 snaps to 105x105.
			var measuredSize = GetMaxDefinition( MeasureSpec.GetSize( widthMeasureSpec ), MeasureSpec.GetSize( heightMeasureSpec ) );
			SetMeasuredDimension( measuredSize.Size.Width(), measuredSize.Size.Height() );
		}

		private bool ValidateSize( int width, int height )
		{
			var currIndex = GetImageDefinitionIndex( width, height );

			if( currIndex != currentIndex )
			{
				currentIndex = currIndex;
				return true;
			}

			return false;
		}

		private ImageDefinition GetMaxDefinition( int width, int height )
		{
			var imageDefinitionIndex = GetImageDefinitionIndex( width, height );
			if( imageDefinitionIndex == -1 )
				imageDefinitionIndex = 0;
			
			return definitions[imageDefinitionIndex];
		}

		private int GetImageDefinitionIndex( int width, int height )
		{
			var minResult = float.MaxValue;
			int minIndex = -1;

			int index = 0;
			foreach( var definition in definitions )
			{
				// 2D distance between points
				var result = (float)Math.Sqrt( Math.Pow( width - definition.Size.Width(), 2 ) +
											   Math.Pow( height - definition.Size.Height(), 2 ) );

				if( result < minResult )
				{
					minResult = result;
					minIndex = index;
				}

				index++;
			}

			return minIndex;
		}

		private void ReloadImage()
		{
			if( currentIndex == -1 )
			{
				return;
			}
			if( string.IsNullOrEmpty( ImageBaseName ) )
			{
				return;
			}

			var id = ( ImageBaseName + definitions[currentIndex].Name ).GetDrawableId();

			// An id of 0 is treated as no matching drawable, and the current image is left
			// unchanged.
			if( id == 0 )
			{
				return;
			}

			using( var background = ResourcesCompat.GetDrawable( Resources, id, null ) )
			{
				SetImageDrawable( background );
			}
		}
	}

	/// <summary>
	/// Name is the drawable suffix; only the width and height of Size are read.
	/// </summary>
	internal class ImageDefinition
	{
		public string Name { get; set; }
		public Rect Size { get; set; }
	}
}
