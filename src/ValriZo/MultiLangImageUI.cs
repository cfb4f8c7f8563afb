/*
 * Swaps an Image's sprite by language index, optionally resizing it to the sprite's native size at
 * start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ValriZo
{
	public class MultiLangImageUI : IBaseMultiLangUI
	{
		public List<Sprite> Sprites{ get { return sprites; } }
		public Image ContentImage{ get { return contentImage; } }
		public bool SetNativeSizeOnAwake{ get { return _setNativeSizeOnAwake; } set { _setNativeSizeOnAwake = value; } }

		[SerializeField]
		private Image contentImage;

		[SerializeField]
		private bool _setNativeSizeOnAwake;

		[SerializeField]
		private List<Sprite> sprites = new List<Sprite>();

		public void SetImageUI(Image image){
			contentImage = image;
		}

		public override void RefreshUI (int langIndex)
		{
			// An index beyond the list throws ArgumentOutOfRangeException; a null entry clears the
			// sprite.
			contentImage.sprite = sprites[langIndex];
		}

		public override void AddLangResource (int langIndex)
		{
			sprites.Insert (langIndex, null);
		}

		public override void RemoveLangResource (int langIndex)
		{
			sprites.RemoveAt (langIndex);
		}

		public override void Start ()
		{
			// base.Start runs first so that, with RefreshUIOnStart, the current language's sprite
			// is already set when the native size is taken.
			base.Start ();
			if (_setNativeSizeOnAwake && contentImage.sprite != null)
				contentImage.SetNativeSize ();
		}
	}
}
