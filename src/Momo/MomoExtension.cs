/*
 * Extension helpers that choose tk2d sprite names and colors for board jewels from their category,
 * hyper category and equipment, plus NGUI scroll, popup and prefab helpers. Sprite choice flows
 * from SetSpriteFromJewel, which dispatches on equipment to SetSpecialBlock, SetBasicBlock or
 * SetJewelSprite. Each of those builds its names through JewelSpriteName as prefix, then the
 * category value plus one, then an optional postfix. The four color lookups parse hex strings into
 * one shared static Color field and return it. Prefab helpers load from Resources, instantiate the
 * prefab, name the copy after it and reset its local transform; the transport path loads
 * asynchronously and reports through a callback.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using DorroRa;

namespace Momo
{
    public static class MomoExtension
    {
        /// <summary>
        /// Scratch output for the color lookups below: each call overwrites it and returns its
        /// current value, and since Color is a struct the caller receives a copy.
        /// </summary>
        static Color s_categoryColor = default(Color);

        /// <summary>
        /// Puts a sprite back to the plain animated block for the category: the hyper image child
        /// goes back to normal, the rotation is cleared, and the sprite becomes the block prefix
        /// plus the animation postfix.
        /// </summary>
        public static void SetBasicBlock(this tk2dBaseSprite target, Category category)
        {

            ///청크를 지우면 스페셜 서넉 되지 않아야 하므로 체크함 2016.11.03
            var jewelImg = target.gameObject.GetComponentInChildren<HyperJewelImage>(true);
            // The lookup above also searches inactive children, so a hidden hyper image is reset
            // too.
            if(jewelImg != null)
            {
                jewelImg.SetNormal();
            }
            // Special blocks may be rotated (see GetHyperRotation), so a reused sprite is
            // straightened here.
            target.transform.localEulerAngles = Vector3.zero;
            target.SetJewelSprite(SpriteNames.Block.BlockPrefix, category, SpriteNames.Block.DefaultPostFixOfAnimationBlock);
        }

        /// <summary>
        /// Returns the child HyperJewelImage when one exists and hands it all the work; otherwise
        /// it sets the sprite directly and returns null, so callers must handle a null result.
        /// </summary>
        public static HyperJewelImage SetSpecialBlock(this tk2dBaseSprite sprite, Category category, HyperCategory hyperCategory, bool withIdleFx = true)
        {
            var jewelImg = sprite.gameObject.GetComponentInChildren<HyperJewelImage>(true);
            if(jewelImg != null)
            {
                jewelImg.SetSpecialBlock(sprite, category,hyperCategory, withIdleFx);
                return jewelImg;
            }


            // Sprite numbers start at 1 while category values start at 0, e.g. category value 2
            // gives number 3 in the format string.
            var hyperCategoryNumber = (int)category + 1;

            switch(hyperCategory)
            {
                // The three four-in-a-row variants share one sprite; their direction is shown by
                // rotation, not by a different image.
                case HyperCategory.FourAsc:
                case HyperCategory.FourDsc:
                case HyperCategory.FourVrt:
                    sprite.SetSprite(string.Format(SpriteNames.Block.SpecialBlockFormat, hyperCategoryNumber, SpriteNames.Block.Hyper4VrtPostfix));
                    break;
                case HyperCategory.I:
                    // Plays the rainbow ball animation when the sprite has an animator and falls
                    // back to the static rainbow sprite when it does not.
                    var anim = sprite.gameObject.GetComponent<tk2dSpriteAnimator>();
                    if(anim != null)
                    {
                        anim.Play(SpriteNames.Block.RainbowBall);
                    }
                    else
                    {
                        sprite.SetSprite(SpriteNames.Block.Rainbow);
                    }
                    break;
                case HyperCategory.TargetBall:
                    sprite.SetSprite(string.Format(SpriteNames.Block.SpecialBlockFormat,hyperCategoryNumber, SpriteNames.Block.HyperTargetBallPostfix));
                    break;
                // Boom balls reuse the same postfix as the four-in-a-row blocks.
                case HyperCategory.BoomBall:
                    sprite.SetSprite(string.Format(SpriteNames.Block.SpecialBlockFormat, hyperCategoryNumber, SpriteNames.Block.Hyper4VrtPostfix));
                    break;
                case HyperCategory.P:
                    Logger.LogError("[MomoExtension/SetSpriteFromJewel]It needs to restore HyperCategory P");
                    break;
            }

            return null;

        }

        public static void SetBasicBlockTakedRainbow(this tk2dBaseSprite target, Category category)
        {
            target.SetJewelSprite(
                SpriteNames.Block.BlockPrefix, 
                category, SpriteNames.Block.TakeTheRainbow);
        }

        /// <summary>
        /// Convenience overload that reads equipment, category and hyper category from the jewel.
        /// </summary>
        public static void SetSpriteFromJewel(this tk2dBaseSprite target, Jewel jewel)
        {
            target.SetSpriteFromJewel(jewel.equipment, jewel.category, jewel.hyperCategory);
        }

        /// <summary>
        /// Chooses the sprite from equipment first; the category only selects the color variant,
        /// and Baram and the cupcakes ignore it.
        /// </summary>
        public static void SetSpriteFromJewel(this tk2dBaseSprite target, Equipment equipment, Category category, HyperCategory hyperCategory = HyperCategory.Normal)
        {

            switch (equipment)
            {

                case Equipment.Hyper:
                    
                    target.SetSpecialBlock(category, hyperCategory);
                    break;
                // Bomb and BombTurn show the same bomb sprite.
                case Equipment.Bomb:
                    target.SetJewelSprite(SpriteNames.Block.BombPrefix, category);
                    break;

                case Equipment.BombTurn:
                    target.SetJewelSprite(SpriteNames.Block.BombPrefix, category);
                    break;

                case Equipment.Mistery:
                    target.SetJewelSprite(SpriteNames.Block.GiftBoxPrefix, category);
                    break;

                case Equipment.Baram:
                    target.SetSprite(SpriteNames.Block.RockBody);
                    break;

                case Equipment.CupCake1:
                    // The first cupcake stage plays the UFO animation when an animator is present,
                    // otherwise shows the static first cupcake sprite.
                    var anim = target.gameObject.GetComponent<tk2dSpriteAnimator>();
                    if(anim != null)
                    {
                        anim.Play(SpriteNames.Block.UFO);
                    }
                    else
                    {
                        target.SetSprite(SpriteNames.Block.Cupcake1);
                    }
                    break;

                case Equipment.CupCake2:
                    target.SetSprite(SpriteNames.Block.Cupcake2);
                    break;

                case Equipment.CupCake3:
                    target.SetSprite(SpriteNames.Block.Cupcake3);
                    break;

                case Equipment.Chameleon:
                    // Chameleon blocks also raise the sorting order so the star cover draws at its
                    // own layer.
                    target.SetJewelSprite(SpriteNames.Block.StarPrefix, category);
                    target.SortingOrder = ConstantValues.SpriteSortingOrder.Block.StarCover;
                    break;
                    
                case Equipment.EventBlock:
                    Logger.LogError("[MomoExtension/SetSpriteFromJewel]It needs to restore EventBlock");
                    break;
                case Equipment.EventContentsBlock:
                    Logger.LogError("[MomoExtension/SetSpriteFromJewel]It needs to restore EventContentBlock");
                    break;
                case Equipment.None:
                    // Only category values 0 through 6 get a plain block; any other value leaves
                    // the sprite as it was, e.g. category value 7 changes nothing.
                    if ((int) category < 7 && (int) category > -1) target.SetBasicBlock(category);
                    break;
                default:
                    Logger.LogError("[MomoExtension/SetSpriteFromJewel]Unknown Jewel State");
                    break;


            }
        }

        /// <summary>
        /// Builds a sprite name as base name + (category value + 1) + postfix, e.g. category value
        /// 0 with an empty postfix gives base name + "1".
        /// </summary>
        public static string JewelSpriteName(string baseSpriteName, Category category, string postFix)
        {
            var spriteBaseName = (int) category + 1;
            // Without a MapInfoTool instance, numbers above 7 are clamped to 7, so category value
            // 9 gives number 10 and is then read as 7.
            if (spriteBaseName > 7 && MapInfoTool.instance == null) spriteBaseName = 7;


            string name = baseSpriteName + spriteBaseName;
            // An empty postfix adds nothing, so the name ends with the number.
            if (postFix.IsNullOrEmpty() == false) name += postFix;
            return name;
        }

        public static void SetJewelSprite(this tk2dBaseSprite target, string baseSpriteName, Category category, string postFix = "" )
        {
            target.SetSprite(JewelSpriteName(baseSpriteName, category, postFix));
        }

        /// <summary>
        /// Shows the surprise variant of the plain block for the jewel's category.
        /// </summary>
        public static void SetJewelSurpriseSprite(this tk2dBaseSprite target, Jewel jewel)
        {
            target.SetSprite(JewelSpriteName(SpriteNames.Block.BlockPrefix, jewel.category, SpriteNames.Block.SurprisePostFix));
        }
        

        #region Color
        /// <summary>
        /// Tints the sprite with the score popup color and rebuilds it so the new color is applied
        /// to its mesh.
        /// </summary>
        public static void SetColorByCategory(this tk2dBaseSprite target, Category category)
        {
            target.color = MomoExtension.ScorePopupColor(category);
            target.Build();
        }

        /// <summary>
        /// The case labels do not always match the constant names (Brown reads the blue hex, Blue
        /// the red, Red the pink, Pink the violet), so change the mapping per case, not by name.
        /// </summary>
        public static Color ScorePopupColor(this Category category)
        {
            switch(category)
            {
                case Category.Yellow:
                    // A failed parse leaves whatever TryParseHtmlString writes to the out value;
                    // the result is not checked.
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.YellowBlockScoreHex, out s_categoryColor);
                    break;
                case Category.Brown:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.BlueBlockScoreHex, out s_categoryColor);
                    break;
                case Category.Green:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.GreenBlockScoreHex, out s_categoryColor);
                    break;
                case Category.Blue:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.RedBlockScoreHex, out s_categoryColor);
                    break;
                case Category.White:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.WhiteBlockScoreHex, out s_categoryColor);
                    break;
                case Category.Pink:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.VioletBlockScoreHex, out s_categoryColor);
                    break;
                case Category.Red:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.PinkBlockScoreHex, out s_categoryColor);
                    break;
                default:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.WhiteBlockClearHex, out s_categoryColor);
                    break;
            }
            return s_categoryColor;
        }

        /// <summary>
        /// Outline colors follow the same category-to-constant pairing as ScorePopupColor, with the
        /// white outline as the fallback.
        /// </summary>
        public static Color ScorePopupOutlineColor(this Category category)
        {
            switch(category)
            {
                case Category.Yellow:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.YellowBlockScoreOutlineHex, out s_categoryColor);
                    break;
                case Category.Brown:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.BlueBlockScoreOutlineHex, out s_categoryColor);
                    break;
                case Category.Green:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.GreenBlockScoreOutlineHex, out s_categoryColor);
                    break;
                case Category.Blue:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.RedBlockScoreOutlineHex, out s_categoryColor);
                    break;
                case Category.White:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.WhiteBlockScoreOutlineHex, out s_categoryColor);
                    break;
                case Category.Pink:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.VioletBlockScoreOutlineHex, out s_categoryColor);
                    break;
                case Category.Red:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.PinkBlockScoreOutlineHex, out s_categoryColor);
                    break;
                default:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.WhiteBlockScoreOutlineHex, out s_categoryColor);
                    break;
            }
            return s_categoryColor;
        }

        /// <summary>
        /// Block tint per category, using the same pairing as the popup colors and the clear white
        /// as the fallback.
        /// </summary>
        public static Color BlockColor(this Category category)
        {
            switch(category)
            {
                case Category.Yellow:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.YellowBlockHex, out s_categoryColor);
                    break;
                case Category.Brown:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.BlueBlockHex, out s_categoryColor);
                    break;
                case Category.Green:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.GreenBlockHex, out s_categoryColor);
                    break;
                case Category.Blue:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.RedBlockHex, out s_categoryColor);
                    break;
                case Category.White:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.WhiteBlockHex, out s_categoryColor);
                    break;
                case Category.Pink:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.VioletBlockHex, out s_categoryColor);
                    break;
                case Category.Red:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.PinkBlockHex, out s_categoryColor);
                    break;
                default:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.WhiteBlockClearHex, out s_categoryColor);
                    break;
            }
            return s_categoryColor;
        }

        /// <summary>
        /// Yellow, Brown and Green use literal hex values here, while the other categories reuse
        /// the block colors.
        /// </summary>
        public static Color HyperBlockFxColor(this Category category)
        {
            switch(category)
            {
                case Category.Yellow:
                    ColorUtility.TryParseHtmlString("#FFC735FF", out s_categoryColor);
                    break;
                case Category.Brown:
                    ColorUtility.TryParseHtmlString("#40C0FFFF", out s_categoryColor);
                    break;
                case Category.Green:
                    ColorUtility.TryParseHtmlString("#92FF42FF", out s_categoryColor);
                    break;
                case Category.Blue:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.RedBlockHex, out s_categoryColor);
                    break;
                case Category.White:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.WhiteBlockHex, out s_categoryColor);
                    break;
                case Category.Pink:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.VioletBlockHex, out s_categoryColor);
                    break;
                case Category.Red:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.PinkBlockHex, out s_categoryColor);
                    break;
                default:
                    ColorUtility.TryParseHtmlString(ConstantValues.Colors.WhiteBlockClearHex, out s_categoryColor);
                    break;
            }
            return s_categoryColor;
        }

        #endregion

        /// <summary>
        /// Parses an enum member name into a SystemLanguage and returns English when Enum.Parse
        /// throws for null or unknown input, logging the bad code and the message.
        /// </summary>
        public static SystemLanguage GetSystemLanguage(this string target)
        {
            var language = SystemLanguage.English;
            try
            {
                language = (SystemLanguage) Enum.Parse(typeof(SystemLanguage), target);
            }
            catch(Exception e)
            {
                Logger.LogError("[Localization]invalid locale code - " + target);
                Logger.LogError(e.Message);
            }
            return language;
        }

        /// <param name="target">The target game object you want to change</param>
        /// <param name="nguiParent">A Parent Gameobject which is placed by NGUI_ORTHO Camera</param>
        /// <param name="sortingOrder">a SortingOrder of Target's Spine object. It is to separate depth-order between ngui and spine items</param>
        public static void SetSpineObjectInNguiCoord(this GameObject target, Transform nguiParent, int sortingOrder)
        {
            // The layer is set on the whole hierarchy so the NGUI camera renders every child.
            target.SetLayerRecursively("GamePopup");
            var renderer = target.GetComponent<MeshRenderer>();
            if (renderer != null)
                renderer.sortingOrder = sortingOrder;
            // Assigning transform.parent keeps the world transform and would change localScale, so
            // the scale is saved first and restored afterwards.
            var originalScale = target.transform.localScale;
            target.transform.parent = nguiParent;
            target.transform.localScale = originalScale;
            target.transform.localPosition = Vector3.zero;
        }

        public static void OnRightToLeft(this UIScrollView target, TouchHandler touchHandler, UICenterOnChild centerOnChild, int index, int itemSize, float fSpeed, Action onFinished)
        {
            // Touch stays blocked under this key until the spring animation finishes; the release
            // below must use the same key.
            Singleton<TouchController>.Instance.BlockedTouch("RightToLeft");

            // The center-on-child component is turned off while the spring runs so it does not
            // pull the panel elsewhere, and is turned back on when it finishes.
            if (null != centerOnChild)
                centerOnChild.enabled = false;

            // The target x is -(index + 1) * itemSize, e.g. index 2 and itemSize 100 give -300,
            // one item past the current one.
            SpringPanel.Begin(target.gameObject, new Vector3(index * -itemSize - itemSize, 0, 0), fSpeed).onFinished = () =>
            {
                Singleton<TouchController>.Instance.ReleasedTouch("RightToLeft");
                if (null != centerOnChild)
                    centerOnChild.enabled = true;

                if (null != onFinished)
                    onFinished();
            };
        }

        public static void OnLeftToRight(this UIScrollView target, TouchHandler touchHandler, UICenterOnChild centerOnChild, int index, int itemSize, float fSpeed, Action onFinished)
        {
            Singleton<TouchController>.Instance.BlockedTouch("LeftToRight");

            if (null != centerOnChild)
                centerOnChild.enabled = false;

            // The target x is -(index - 1) * itemSize, e.g. index 2 and itemSize 100 give -100,
            // one item before the current one.
            SpringPanel.Begin(target.gameObject, new Vector3(index * -itemSize + itemSize, 0, 0), fSpeed).onFinished = () =>
            {
                Singleton<TouchController>.Instance.ReleasedTouch("LeftToRight");
                if (null != centerOnChild)
                    centerOnChild.enabled = true;

                if (null != onFinished)
                    onFinished();
            };
        }

 

        /// <summary>
        /// Loads the item icon with the given loader or the default one, sets it and scales the
        /// widget to the height while keeping the texture's aspect ratio; returns null and clears
        /// the texture when loading fails.
        /// </summary>
        public static Texture2D SetTextureByCategory(this UITexture target, ItemId itemId, int height, Func<ItemId, Texture2D> texLoader = null)
        {
            var tex = texLoader == null? ConstantValues.LoadItemIconTexture(itemId) : texLoader(itemId);
            if (tex != null)
            {
                target.mainTexture = tex;
                // Transport items are drawn 20 units taller than the requested height.
                target.SetDimensionsHeight(itemId.IsCategoryOf(ItemCategory.Transport) ? height+20  : height);
            }
            else
            {
                target.mainTexture = null;
            }
            return tex;
        }

        public static IObservable<T> Log<T>(this IObservable<T> source, string label=null)
        {

            return source;
        }

        /// <summary>
        /// Instantiates a Resources prefab under the anchor and returns its T component, or null
        /// after logging when the load, the instantiation or the component lookup fails.
        /// </summary>
        public static T InstPopup<T>(Transform anchor, string path) where T : Component
        {
            //anchor에 path의 프리팹을 인스턴스함 해당이름의 오브젝트인지 체크함.
            var prefab = Resources.Load(path);
            if (prefab==null)
            {
                Logger.Log("File is not found. : " + path);
                return null;
            }

            var target = UnityEngine.Object.Instantiate(prefab) as GameObject;
            if (target == null)
            {
                Logger.Log("Instantiating a prefab is failed. : "+prefab.name);
                prefab = null;
                return null;
            }
            // Copying the prefab's name removes Unity's "(Clone)" suffix so the object can be
            // found by that name.
            target.name = prefab.name;
            prefab = null;

            var component = target.GetComponent<T>();
            if (component == null)
            {
                Logger.Log("Finding " + typeof(T) + " Component is failed.");
                return null;
            }

            target.transform.parent = anchor;
            target.transform.localPosition = Vector3.zero;
            target.transform.localScale = Vector3.one;
            // The popup is returned inactive; the caller must activate it when it should appear.
            target.SetActive(false);
            return component;
        }

        /// <summary>
        /// Builds the prefab path from the transport id and loads it asynchronously; onComplete
        /// receives the controller or null.
        /// </summary>
        public static void CreateTransport(int transportId, Action<TransportController> onComplete, Transform anchor = null, string layer = "GamePopup")
        {
            InstTransport(anchor, ConstantValues.Path.GetTransportPrefabPath(transportId), layer, onComplete);
        }

        /// <summary>
        /// Coroutine that starts an async Resources load, yields once per frame until it is done,
        /// then passes the asset (possibly null) to the callback.
        /// </summary>
        public static IEnumerator LoadAsyncAsset (string path, Action<UnityEngine.Object> callback)
        {

            var resReq = Resources.LoadAsync (path);

            while (resReq.isDone == false) 
            {
                yield return 0;
            }

            if (callback != null)
            {
                callback (resReq.asset);
            }
        }

        /// <summary>
        /// Awaits the async load, then instantiates under the anchor; onComplete is called once,
        /// with null on each failure or with the TransportController on success.
        /// </summary>
        public static async void InstTransport(this Transform anchor, string path, string layer, Action<TransportController> onComplete)
        {
            //anchor에 path의 프리팹을 인스턴스함 해당이름의 오브젝트인지 체크함.

            await LoadAsyncAsset(path ,(prefab) => {

                if (prefab==null)
                {
                    Logger.Log("File is not found. : " + path);
                    if (onComplete != null)
                    {
                        onComplete(null);
                    }
                    return;
                }

                // Instantiating with the anchor as parent attaches the copy directly; a null
                // anchor leaves it at the scene root.
                var target = UnityEngine.Object.Instantiate(prefab, anchor) as GameObject;
                if (target == null)
                {
                    Logger.Log("Instantiating a prefab is failed. : "+prefab.name);
                    prefab = null;
                    if (onComplete != null)
                    {
                        onComplete(null);
                    }
                    return;
                }
                target.name = prefab.name;
                // The whole hierarchy moves to the requested layer so it renders with the camera
                // for that layer.
                target.SetLayerRecursively(layer);
                target.transform.localPosition = Vector3.zero;
                prefab = null;

                var transController = target.GetComponent<TransportController>();
                if (transController == null)
                {
                    Logger.Log("Finding TransportController Component is failed.");
                    if (onComplete != null)
                    {
                        onComplete(null);
                    }
                    return;
                }

                if (onComplete != null)
                {
                    onComplete(transController);
                }
            });
        }

        /// <summary>
        /// Thin wrapper over MPUtilities.Instantiate; null optional values are passed through
        /// unchanged.
        /// </summary>
        public static GameObject CreateInstance(
            this GameObject prefab,
            Transform parent=null,
            Vector3? localPos=null,
            Vector3? localScale=null,
            Quaternion? localRotation=null)
        {
            return MPUtilities.Instantiate(prefab, parent, localPos, localScale, localRotation);
        }

        public static T CreateInstance<T>(
            this GameObject prefab,
            Transform parent = null,
            Vector3? localPos = null,
            Vector3? localScale = null,
            Quaternion? localRotation = null) where T : Component
        {
            var obj = prefab.CreateInstance(parent, localPos, localScale, localRotation);
            var comp = obj.GetComponent<T>();
            // Adds T when the instance lacks it, so the result is not null as long as the instance
            // exists.
            if (comp == null) comp = obj.AddComponent<T>();

            return comp;
        }

        /// <summary>
        /// Four-ascending tilts -60 degrees around z, four-descending +60, and every other hyper
        /// category, including vertical, gets no rotation.
        /// </summary>
        public static Quaternion GetHyperRotation(this HyperCategory hyperCategory)
        {
            switch (hyperCategory)
            {
                case HyperCategory.FourAsc:
                    return Quaternion.Euler(0, 0, -60);
                case HyperCategory.FourDsc:
                    return Quaternion.Euler(0, 0, 60);
                case HyperCategory.FourVrt:
                    return Quaternion.identity;
            }
            return Quaternion.identity;
        }
    }
}
