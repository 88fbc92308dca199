/*
 * Swaps the images on UI objects for the versions that match the selected language. Start applies
 * them once and registers LocalizeToImageObjects as a language-change observer. It keeps the
 * cancel action that registration returns, so OnDestroy can unregister. Each LocalizeInfo pairs a
 * target object and its component kind with per-language entries. Matching entries are loaded
 * through Resources and applied to a tk2dSprite, an NGUI UISprite or an NGUI UITexture. A missing
 * object, component or asset is logged and skipped, not thrown.
 */
using System.Collections.Generic;

using UnityEngine;


namespace Momo
{
	using Logger = Opencoding.Console.Logger;
	[System.Serializable]
	public class ImageLocalizer : MonoBehaviour
	{
		#region Variable
		/// <summary>
		/// The observer registration returns this; calling it stops further callbacks to this
		/// component after it is destroyed.
		/// </summary>
		private System.Action _cancelToObservingRefreshCommand = null;
		#endregion

		#region SerializeField
		public List<LocalizeInfo>		LocalizeInfoList = new List<LocalizeInfo>();
		#endregion

		#region MonoBehaviour
		private void Start()
		{
			LocalizeToImageObjects();

			_cancelToObservingRefreshCommand = Localization.AddObserverToChangeLanguage( LocalizeToImageObjects );
		}


		private void OnDestroy()
		{
			if ( _cancelToObservingRefreshCommand != null )
				_cancelToObservingRefreshCommand();
		}
		#endregion

		#region Method
		/// <summary>
		/// Can be called again at any time; each call reapplies every entry that has a target
		/// object, using the language selected at that moment.
		/// </summary>
		public void LocalizeToImageObjects()
		{
			for ( int i = 0; i < LocalizeInfoList.Count; ++i )
			{
				LocalizeInfo info = LocalizeInfoList[i];
				// An entry without a target is logged with this component's object name and
				// skipped, so the remaining entries still update.
				if ( null == info.ImageObject )
				{
					Logger.LogError( "[ImageLocalizer]Empty UI Object field detected - " + gameObject.name );
					continue;
				}

				info.SetLocalizedImage( Localization.GetSelectedLanguage() );
			}
		}
		#endregion

		#region Class __Source
		[System.Serializable]
		public class LocalizeInfo
		{
			#region Serialize
			public eImageObjectType	UI_Type;
			public GameObject		ImageObject;
			public List<ImageInfo>	ImageList = new List<ImageInfo>();
			#endregion

			#region Method
			/// <summary>
			/// Every entry whose language matches is applied in list order, so with duplicates the
			/// last one wins. If nothing matches, the current image stays as it is. A UI_Type
			/// outside the three handled cases does nothing.
			/// </summary>
			public void SetLocalizedImage( SystemLanguage language )
			{
				for ( int i = 0; i < ImageList.Count; ++i )
				{
					ImageInfo info = ImageList[i];
					if ( info.Language != language )
						continue;

					switch ( UI_Type )
					{
						case eImageObjectType.tk2D_Sprite:		SetLocalizedTk2dSprite( info );		break;

						case eImageObjectType.NGUI_Sprite:		SetLocalizedNguiSprite( info );		break;
						case eImageObjectType.NGUI_Texture:		SetLocalizedNguiTexture( info );	break;
					}
				}
			}

			private void SetLocalizedTk2dSprite( ImageInfo info )
			{
				tk2dSprite sprite = ImageObject.GetComponent<tk2dSprite>();
				if ( null == sprite )
				{
					string logMessage = string.Format( "[ImageLocalizer/{0}]Not found <tk2dSprite> component at {1}", info.Language, ImageObject.name );
					Logger.LogError( logMessage );
					return;
				}

				// Atlas is a Resources path; the sprite is then looked up by name inside that
				// collection.
				tk2dSpriteCollectionData atlas = Resources.Load<tk2dSpriteCollectionData>( info.Atlas );
				if ( null == atlas )
				{
					string logMessage = string.Format( "[ImageLocalizer/{0}]Not found atlas at {1} - {2}", info.Language, ImageObject.name, info.Atlas );
					Logger.LogError( logMessage );
					return;
				}

				sprite.Collection = atlas;
				sprite.SetSprite( info.Sprite );
				sprite.Build();
				sprite.MakePixelPerfect();
			}


			private void SetLocalizedNguiSprite( ImageInfo info )
			{
				UISprite sprite = ImageObject.GetComponent<UISprite>();
				if ( null == sprite )
				{
					string logMessage = string.Format( "[ImageLocalizer/{0}]Not found <UISprite> component at {1}", info.Language, ImageObject.name );
					Logger.LogError( logMessage );
					return;
				}

				// As with tk2d, Atlas is loaded from Resources and Sprite names an entry inside
				// it.
				UIAtlas atlas = Resources.Load<UIAtlas>( info.Atlas );
				if ( null == atlas )
				{
					string logMessage = string.Format( "[ImageLocalizer/{0}]Not found atlas at {1} - {2}", info.Language, ImageObject.name, info.Atlas );
					Logger.LogError( logMessage );
					return;
				}

				sprite.atlas = atlas;
				sprite.spriteName = info.Sprite;
				sprite.MakePixelPerfect();
			}


			private void SetLocalizedNguiTexture( ImageInfo info )
			{
				UITexture texture = ImageObject.GetComponent<UITexture>();
				if ( null == texture )
				{
					string logMessage = string.Format( "[ImageLocalizer/{0}]Not found <UITexture> component at {1}", info.Language, ImageObject.name );
					Logger.LogError( logMessage );
					return;
				}

				// In texture mode Atlas is ignored, and Sprite is treated as the Resources path of
				// the texture itself.
				Texture2D textureToLoad = Resources.Load<Texture2D>( info.Sprite );
				if ( null == textureToLoad )
				{
					string logMessage = string.Format( "[ImageLocalizer/{0}]Not found texture at {1} - {2}", info.Language, ImageObject.name, info.Sprite );
					Logger.LogError( logMessage );
					return;
				}

				texture.mainTexture = textureToLoad;
			}
			#endregion

			#region Class Source
			[System.Serializable]
			public class ImageInfo
			{
				#region Serialize
				/// <summary>
				/// New entries default to English.
				/// </summary>
				public SystemLanguage	Language = SystemLanguage.English;
				public string			Atlas = string.Empty;
				public string			Sprite = string.Empty;
				#endregion
			}
			#endregion
		}
		#endregion
	}
}
