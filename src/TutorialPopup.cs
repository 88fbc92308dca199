/*
 * Runs a single NGUI tutorial popup that dims the screen and forwards taps made inside a cutout to
 * the topmost widget underneath. It also switches between three dialogs and creates labels, images
 * and a finger pointer while the tutorial runs. The static Ready, Show and Close methods manage
 * the one shared instance through PopupManager, and each Show variant installs its own skip
 * callback. Loaded fonts, textures and the finger prefab are cached per resource name in a
 * DynamicObjectList, and the objects created from them are tracked per integer id in a
 * DynamicObjectInfo. Most show, hide, move and tween calls look up that name and id and do nothing
 * until a Load method or ShowImage has registered the entry. OnClosePopup unloads or destroys
 * everything registered and cancels running tweens.
 */
using Momo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPopup : PopupController
{
    /// <summary>
    /// The single instance shared by the static methods; Ready and both Show overloads assign it
    /// and Close clears it.
    /// </summary>
    private static TutorialPopup s_tutorialPopup;

    [Serializable]
    public class BindedUI
    {
        public UIButton TouchRegion;
        public UIButton CutoutTouchRegion;
        public UITexture CutoutSqure;
        public Animation CutoutAnimation;
    }

    public BindedUI UI;
    public UISprite Background;

    /// <summary>
    /// Resources folder prefix for tutorial images, used by GetDynamicTexture and handed to the
    /// image dialog; a name such as "Arrow" loads from "Tutorial/Image/Arrow".
    /// </summary>
    private readonly string texturePath = "Tutorial/Image/";
    /// <summary>
    /// Duration in seconds for the fade-in in ShowImage and the fade-out in HideImage.
    /// </summary>
    private readonly float fadeSeconds = 0.5f;

    public TutorialDialog normalDialog;
    public TutorialImageDialog imageDialog;
    public TutorialInGameSimulationDialog inGameSimulationDialog;
    /// <summary>
    /// Dialog that Talk, OpenDialog, HideDialog and WaitUntilTouchDialogSkip act on; null means no
    /// dialog is current, and Talk then falls back to normalDialog.
    /// </summary>
    private TutorialDialog CurrentDialog = null;

    public GameObject fingerPrefab;

    Action blinkCanceller;

    public bool IsBusy;

    [SerializeField]
    private AnimationCurve tweenPositionCurve;
    
    /// <summary>
    /// Registry keyed by resource name: each entry holds the loaded font, texture or prefab plus
    /// the objects created from it by id; GetDynamicFont, GetDynamicTexture and GetFingerPrefab add
    /// entries and OnClosePopup empties it.
    /// </summary>
    Dictionary<string, DynamicObjectList> dynamicObjectsTable = new Dictionary<string, DynamicObjectList>();
    /// <summary>
    /// Depth given to each created label, texture or finger before it is incremented, so later
    /// objects draw above earlier ones; a first LoadImage gets 1 and a following LoadText gets 2.
    /// It is not reset on close.
    /// </summary>
    int nextTextureDepth = 1;

    /// <summary>
    /// Scratch value filled for each raycast hit in OnCutoutTouched; because Hits is a struct, each
    /// Add stores a copy, so reusing it does not change earlier list entries.
    /// </summary>
    private Hits hits;
    private List<Hits> hitList = new List<Hits>();

	public static TutorialPopup Object { get { return s_tutorialPopup; } }

    #region Static method

    /// <summary>
    /// Creates the popup ahead of time and leaves it inactive with the cutout region off; returns
    /// at once when an instance already exists. The setup callback runs only when the popup is
    /// non-null.
    /// </summary>
    public static void Ready()
    {
        if (s_tutorialPopup != null)
        {
            return;
        }

        Logger.Log("[TutorialPopup/Ready]Start");
        s_tutorialPopup = PopupManager.Instance.GetController<TutorialPopup>("TutorialPopup", (popup) =>
        {
            if (popup != null)
            {
                Logger.Log("[TutorialPopup/Ready]Create");
                popup.UI.CutoutTouchRegion.gameObject.SetActive(false);
                popup.HideMomo();
                popup.gameObject.SetActive(false);
            }
        }, "Tutorial/");
    }

    /// <summary>
    /// Opens the popup with a light curtain (alpha 70 of 255, about 0.27), and skip posts
    /// OnTutorialSkip; the next two callbacks disable and then re-enable all in-game buttons.
    /// </summary>
    public static void Show(InGameUIController inGameUI)
    {
        s_tutorialPopup = PopupManager.Instance.OpenPopup<TutorialPopup>("TutorialPopup", (popup) =>
        {
            popup.SetBackgroundTexture(false, 70);
            popup.onSkip = () => { NotiCenter.Instance.Notify(NotiCenter.eNotification.OnTutorialSkip); };
        }, ()=>
        {
            inGameUI.DisableAllButtons();
        }, 
        () =>
        {
            inGameUI.EnableAllButtons();
        },
        "Tutorial/");

        // 처음에는 Skip Button을 Hide한다.
        s_tutorialPopup.HideTouchIcon();
    }

    /// <summary>
    /// Reactivates the object if Ready left it inactive and uses a darker curtain (155 of 255,
    /// about 0.61); skip goes to the scene controller. Click handlers on both touch regions are
    /// cleared so none from an earlier step still fires.
    /// </summary>
    public static void Show()
    {
        s_tutorialPopup = PopupManager.Instance.OpenPopup<TutorialPopup>("TutorialPopup", (popup) =>
        {
            if( popup.gameObject.activeSelf == false )
                popup.gameObject.SetActive(true);
            popup.SetBackgroundTexture(true, 155);
            popup.onSkip = () => { DorroRa.Scene.SceneController.Common.TutorialSkip(); };

            popup.UI.TouchRegion.onClick.Clear();
            popup.UI.CutoutTouchRegion.onClick.Clear();

        }, null, null,
        "Tutorial/");
    }

    /// <summary>
    /// Restores PopupManager's background texture first, then releases dynamic objects and dialogs
    /// and drops the instance, so the next Ready or Show fetches a popup again. With no instance,
    /// only the background toggle happens.
    /// </summary>
    public static void Close()
    {
        Logger.Log("[TutorialPopup]Close");

		PopupManager.Instance.ToggleBackgroundTexture(true);

        if (s_tutorialPopup != null)
		{
			s_tutorialPopup.OnClosePopup();

			s_tutorialPopup = null;
		}
    }

    /// <summary>
    /// Only changes panel alpha to 0 or 1; the popup object stays active. Does nothing when no
    /// instance exists.
    /// </summary>
    public static void Hide(bool isHide)
    {
        if (s_tutorialPopup != null)
        {
            s_tutorialPopup.Panel.alpha = isHide ? 0 : 1;
        }
    }
    #endregion //Static method

    #region Bind method
    bool isSkiped = false;

    public bool IsSkiped { 
        get {
            return isSkiped;
        }
        set { 
            isSkiped = value; 
        } 
    }

    System.Action onSkip = null;
    /// <summary>
    /// Invokes the callback installed by Show; before any Show, this does nothing.
    /// </summary>
    public void OnSkip()
    {
        if(onSkip != null)
            onSkip();
    }

    public void SetBackground(bool isCurtain)
    {
        Background.gameObject.SetActive(isCurtain);
    }
    
    /// <summary>
    /// alphaValue is on a 0–255 scale and becomes a 0–1 alpha on black, so 70 gives about 0.2745.
    /// This toggles only the sprite's drawing, while SetBackground toggles the whole object.
    /// </summary>
    public void SetBackgroundTexture(bool isEnabled, float alphaValue = 70)
    {
        Background.enabled = isEnabled;

        UISprite sprite = Background.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.color = new Color(0, 0, 0, alphaValue / 255.0f);
        }
    }

    /// <summary>
    /// position is local to the popup, unlike the target overload and SetCutoutSqure, which set
    /// world positions.
    /// </summary>
    public void SetCutoutTouchRegion(Vector3 position, int width, int height)
    {
        //PopupBlocker에게 터치를 빼앗기지 않도록 컷아웃 위치를 기반으로 클릭하는 방식으로 체크
        UI.CutoutTouchRegion.gameObject.SetActive(true);
        UI.CutoutTouchRegion.transform.localPosition = position;
        UI.CutoutTouchRegion.GetComponent<UIWidget>().SetDimensions(width, height);
    }

    //이펙트만 만듬.
    public void SetCutoutSqure(Vector3 position, int width, int height)
    {
        UI.CutoutSqure.gameObject.SetActive(true);
        UI.CutoutSqure.transform.position = position;
        UI.CutoutSqure.SetDimensions(width, height);
        if (UI.CutoutAnimation != null)
        {
            UI.CutoutAnimation.Play();
        }
    }

    /// <summary>
    /// Copies the target's world position and its width and height, so the touch region covers that
    /// widget.
    /// </summary>
    public void SetCutoutTouchRegion(TutorialCutoutUIInfo.Target target)
    {
        UI.CutoutTouchRegion.gameObject.SetActive(true);
        UI.CutoutTouchRegion.transform.position = target.transform.position;
        UI.CutoutTouchRegion.GetComponent<UIWidget>().SetDimensions(target.width, target.height);
    }

    public void HideCutout()
    {
        UI.CutoutTouchRegion.gameObject.SetActive(false);
        UI.CutoutSqure.gameObject.SetActive(false);
    }

    //컷아웃영역을 터치했다는 것을 알려 준다.
    public void OnCutoutTouched() 
    {
        hitList.Clear();

        // The ray spans from the near to the far clip plane, so every collider in the camera's
        // view volume can be hit.
        float distance = (UICamera.currentCamera.farClipPlane - UICamera.currentCamera.nearClipPlane);
        Ray ray = UICamera.currentCamera.ScreenPointToRay(Input.mousePosition);
        // RaycastAll returns hits in no guaranteed order; they are ordered below by NGUI depth,
        // not by distance.
        RaycastHit[] raycastHits = Physics.RaycastAll(ray, distance);
        
        for (int i = 0; i < raycastHits.Length; i++)
        {
            // Leaves out the cutout region itself, the curtain and PopupManager's input blocker,
            // so only widgets under the cutout remain candidates.
            if (UI.CutoutTouchRegion.gameObject == raycastHits[i].collider.gameObject ||
                Background.gameObject == raycastHits[i].collider.gameObject ||
                PopupManager.Instance.InputBlocker == raycastHits[i].collider.gameObject) 
                continue;

            this.hits._go = raycastHits[i].collider.gameObject;
            this.hits._depth = NGUITools.CalculateRaycastDepth(this.hits._go);
            this.hits._localHit = this.hits._go.transform.InverseTransformPoint(raycastHits[i].point);
            hitList.Add(this.hits);
        }
        
        int count = hitList.Count;

        // No widget lies under the tap, so nothing is forwarded.
        if (count.Equals(0)) 
        {
            return;
        }
        
        // Sorts by descending depth so hitList[0] is the topmost widget; depths 3, 12 and 7 put
        // the depth-12 widget first.
        hitList.Sort((Hits c1, Hits c2) => { return c2._depth.CompareTo(c1._depth); });

        //controller에게 강제로 click 이벤트를 전달하는 메세지를 보낸다.
        MPUIButton button = hitList[0]._go.GetComponent<MPUIButton>();

        // Forwards only when the topmost widget carries an MPUIButton; lower buttons are not
        // tried.
        if( null != button )
            button.FakeClickMessage();
    }

    public void SetAnchor(int anchor)
    {
    }

    public void HideMomo()
    {

    }

    public void SetFace(string textureName)
    {
        
    }

    public void TranslateTutorialFace(Vector3 position)
    {
        
    }

    public void ScaleTutorialFace(Vector3 scale)
    {
        
    }

    public void AnimateFace(string textureName1, string textureName2)
    {
        
    }

    #region Touch Skip button
    public void HideTouchIcon()
    {
        
    }

    public void BlinkTouchIcon()
    {
       
    }
    #endregion Touch Skip button

    #region Dialog
    /// <summary>
    /// Uses the current dialog, or adopts normalDialog when none is set, so after HideDialog the
    /// next Talk goes to the normal dialog.
    /// </summary>
    public void Talk(string stringKey, Vector3 vPos, bool isFinished)
    {
        if(CurrentDialog == null)
        {
            CurrentDialog = normalDialog;
        }

        if(CurrentDialog != null)
            CurrentDialog.Talk(stringKey, vPos, isFinished);
    }

    /// <summary>
    /// Closes the previous dialog first, then has the image dialog load its texture from
    /// texturePath; with open false it stays loaded but unopened until OpenDialog.
    /// </summary>
    public void ActivateImageDialog(string mainTextureName, bool open = true)
    {
        HideDialog();

        CurrentDialog = imageDialog;
        imageDialog.ActivateImageDialog(texturePath, mainTextureName);

        if(open == true)
            OpenDialog(null);
    }

    /// <summary>
    /// Only makes the simulation dialog current; it opens on a later OpenDialog.
    /// </summary>
    public void ActivateInGameSimulationDialog()
    {
        HideDialog();

        CurrentDialog = inGameSimulationDialog;
    }

    public void OpenDialog(Action onNext)
    {
        if(CurrentDialog != null)
        {
            CurrentDialog.Open(onNext);
        }
    }

    /// <summary>
    /// Closes the current dialog with onNext and then clears it; when no dialog is current, onNext
    /// is never invoked.
    /// </summary>
    public void HideDialog(Action onNext = null)
    {
        if (CurrentDialog != null)
        {
            CurrentDialog.Closed(onNext);
        }

        CurrentDialog = null;
    }
    #endregion Dialog

    #region Load And Show
    /// <summary>
    /// Creates a hidden label under the popup on the GamePopup layer, using the font cached for
    /// textName (loaded from fontPath the first time), and registers it by textName and id. It then
    /// attaches a TextLocalizer with one English entry holding the label's size and local position.
    /// ShowText for the same name and id needs this call first.
    /// </summary>
    public UILabel LoadText(string textName, string fontPath, Color fontColor, int fontSize, int width, int height, int id)
    {
        GameObject go = new GameObject(textName);
        go.layer = LayerMask.NameToLayer("GamePopup");

        go.transform.parent = this.transform;
        go.transform.localScale = Vector3.one;

        UILabel label = go.AddComponent<UILabel>();

        UIFont font = GetDynamicFont(textName, fontPath, id);
        if (null != font)
        {
            label.bitmapFont = font;
        }
        label.name = textName;
        label.fontStyle = FontStyle.Normal;
        label.fontSize = fontSize;
        label.color = fontColor;
        label.alignment = NGUIText.Alignment.Center;
        label.depth = nextTextureDepth++;
        label.SetDimensions(width, height);

        // An id that is already registered is pointed at this new label rather than given a second
        // entry.
        dynamicObjectsTable[textName].Add(id, label);

        // Stays hidden until ShowText activates it.
        go.SetActive(false);

        TextLocalizer text = go.AddComponent<TextLocalizer>();

        TextLocalizer.LocalizeInfo info = new TextLocalizer.LocalizeInfo();
        info.TextObject = label.gameObject;
        info.UI_Type = eLocalizedTextObjectType.NGUI;

        // Only these two font names set Size_Type; any other font leaves its default.
        if (font.name == "MomoFont_Big")
        {
            info.Size_Type = eLocalizedTextSizeType.Big;
        }
        else if (font.name == "MomoFont_Small")
        {
            info.Size_Type = eLocalizedTextSizeType.Small;
        }

        TextLocalizer.LocalizeTransform transform = new TextLocalizer.LocalizeTransform();
        transform.Language = SystemLanguage.English;
        transform.FontSize = label.fontSize;
        transform.Interval = new Vector2(0f, 0f);
        transform.Position = label.transform.localPosition;

        info.TransformList.Add(transform);

        text.LocalizeInfoList.Add(info);

        return label;
    }

    /// <summary>
    /// Activates the label and reparents it under the widget registered as parentName with the same
    /// id, or under the popup when there is none. It then sets the position relative to that parent
    /// and the localized text. Does nothing when no label is registered.
    /// </summary>
    public void ShowText(string textName, int id, string stringKey, Vector3 position, string parentName)
    {
        UILabel label = this.DynamicObject<UILabel>(textName, id);
        if (null == label)
        {
            return;
        }

        label.gameObject.SetActive(true);
        Transform parent = this.transform;
        if (parentName != null)
        {
            UIWidget parentObj = this.DynamicObject<UIWidget>(parentName, id);
            if (null != parentObj)
            {
                parent = parentObj.transform;
            }
        }

        label.transform.parent = parent;

        label.transform.localPosition = position;
        label.text = Momo.Localization.Get(stringKey);
    }

    /// <summary>
    /// Removes any TweenPosition immediately, cancels a LeanTween loop started by TweenMoveImage,
    /// then deactivates without a fade, unlike HideImage.
    /// </summary>
    public void HideText(string textName, int id)
    {
        DynamicObjectInfo info = GetDynamicObjectInfo(textName, id);
        if (info == null)
        {
            return;
        }

        UIWidget widget = info.widget;
        GameObject go = widget.gameObject;
        TweenPosition tweenPosition = go.GetComponent<TweenPosition>();
        if (null != tweenPosition)
        {
            DestroyImmediate(tweenPosition);
        }

        info.CallTweenReleaseAction();

        //이펙트는 하지 않고, 바로 hide시켜주자
        go.SetActive(false);
    }

    /// <summary>
    /// Loads the font once per textName; later calls return the cached font and ignore fontPath. On
    /// a failed load it returns null and registers nothing.
    /// </summary>
    UIFont GetDynamicFont(string textName, string fontPath, int id)
    {
        if (dynamicObjectsTable.ContainsKey(textName) == false)
        {
            UIFont res = Resources.Load<UIFont>(fontPath);
            if (null == res)
            {
                Logger.LogError("[TutorialPopup/GetDynamicFont]not found texture - " + textName);
                return null;
            }

            dynamicObjectsTable.Add(textName, new DynamicObjectList(res));
        }

        return dynamicObjectsTable[textName].font;
    }

    /// <summary>
    /// Same caching as GetDynamicFont, keyed by textureName and loaded from texturePath plus that
    /// name.
    /// </summary>
    Texture GetDynamicTexture(string textureName)
    {
        if (dynamicObjectsTable.ContainsKey(textureName) == false)
        {
            Texture res = Resources.Load<Texture>(texturePath + textureName);
            if (null == res)
            {
                Logger.LogError("[TutorialPopup/LoadImage]not found texture - " + textureName);
                return null;
            }

            dynamicObjectsTable.Add(textureName, new DynamicObjectList(res));
        }

        return dynamicObjectsTable[textureName].texture;
    }

    /// <summary>
    /// Reuses the widget registered under "Tutorial_Finger" for this id. Otherwise it instantiates
    /// the prefab under the popup, ensures it has UIWidget and TutorialFinger components, gives it
    /// the next depth and registers it under the prefab's name. Returns null when no prefab is
    /// assigned.
    /// </summary>
    UIWidget GetTutorialFinger(bool activeState, int id)
    {
        GameObject prefab = GetFingerPrefab();

        UIWidget widget = GetDynamicWidget("Tutorial_Finger", id);
        if (null == widget)
        {
            GameObject go = null;
            if(fingerPrefab != null)
                go = Instantiate(prefab, transform) as GameObject;

            if (go != null)
            {
                widget = go.GetComponent<UIWidget>();
                if (widget == null)
                {
                    widget = go.AddComponent<UIWidget>();
                }

                DorroRa.UI.TutorialFinger finger = go.GetComponent<DorroRa.UI.TutorialFinger>();
                if (finger == null)
                {
                    finger = go.AddComponent<DorroRa.UI.TutorialFinger>();
                }
                finger.SetDepth(nextTextureDepth++);

                dynamicObjectsTable[fingerPrefab.name].Add(id, widget);
                go.SetActive(activeState);
            }
        }

        return widget;
    }

    /// <summary>
    /// Registers fingerPrefab under its own name on the first call so that GetTutorialFinger has a
    /// list to add to; returns null when no prefab is assigned.
    /// </summary>
    GameObject GetFingerPrefab()
    {
        if (fingerPrefab == null)
        {
            return null;
        }

        if (dynamicObjectsTable.ContainsKey(fingerPrefab.name) == false)
        {

            dynamicObjectsTable.Add(fingerPrefab.name, new DynamicObjectList(fingerPrefab));
        }
        return dynamicObjectsTable[fingerPrefab.name].prefab;
    }

    /// <summary>
    /// Creates a UITexture under the popup at the image's native pixel size; activeState decides
    /// whether it is visible at once. Returns null when the texture cannot be loaded.
    /// </summary>
    public UITexture LoadImage(string textureName, bool activeState, int id)
    {
        UITexture texture = null;
        Texture ui = GetDynamicTexture(textureName);
        if (null != ui)
        {
            GameObject go = new GameObject(textureName);
            go.layer = LayerMask.NameToLayer("GamePopup");
            go.transform.parent = this.transform;
            go.transform.localScale = Vector3.one;
            texture = go.AddComponent<UITexture>();
            texture.mainTexture = ui;
            texture.depth = nextTextureDepth++;
            texture.MakePixelPerfect();
            dynamicObjectsTable[textureName].Add(id, texture);
            go.SetActive(activeState);
        }

        return texture;
    }

    /// <summary>
    /// ShowImage reuses the texture already loaded for this name and id, and goes through
    /// DynamicTexture to create a fresh one only when none is loaded.
    /// </summary>
    public void ShowImage(string textureName, int id, Vector3 position, string parentName = null)
    {
        // Checks the name first so that an unloaded image goes straight to loading instead of
        // through GetDynamicWidget's error log.
        UITexture texture = dynamicObjectsTable.ContainsKey(textureName) ? DynamicObject<UITexture>(textureName, id) : null;
        if (null == texture)
            texture = DynamicTexture(textureName, id);
        if (null == texture)
        {
            return;
        }

        texture.gameObject.SetActive(true);
        Transform parent = this.transform;
        if (parentName != null)
        {
            UIWidget parentObj = this.DynamicObject<UIWidget>(parentName, id);
            if (null != parentObj)
            {
                parent = parentObj.transform;
            }
        }

        // Reparenting happens before positioning, so position is local to the chosen parent.
        texture.transform.parent = parent;

        texture.transform.localPosition = position;
        // Fades in to full alpha over fadeSeconds.
        NGUIExtension.FadeIn(texture, fadeSeconds, 1f);
    }

    /// <summary>
    /// The screen point is turned into world space by the panel's anchor camera, and offset is then
    /// added in world units.
    /// </summary>
    public void SetFingerFromScreenPos(Vector3 screenPosition, Vector3 offset, int id = 0)
    {
        UIWidget finger = GetTutorialFinger(true, id);
        if (null == finger)
        {
            return;
        }

        finger.gameObject.SetActive(true);
        finger.transform.parent = this.transform;
        finger.transform.position = Panel.anchorCamera.ScreenToWorldPoint(screenPosition) + offset;

        DorroRa.UI.TutorialFinger fingerComp = finger.GetComponent<DorroRa.UI.TutorialFinger>();
        if (fingerComp != null)
        {
            fingerComp.SetState(DorroRa.UI.TutorialFinger.State.Click);
        }
    }

    /// <summary>
    /// position is a world position, applied as given.
    /// </summary>
    public void SetFinger(Vector3 position, int id = 0)
    {
        UIWidget finger = GetTutorialFinger(true, id);
        if (null == finger)
        {
            return;
        }

        finger.gameObject.SetActive(true);
        finger.transform.parent = this.transform;
        finger.transform.position = position;

        DorroRa.UI.TutorialFinger fingerComp = finger.GetComponent<DorroRa.UI.TutorialFinger>();
        if (fingerComp != null)
        {
            fingerComp.SetState(DorroRa.UI.TutorialFinger.State.Click);
        }
    }



    /// <summary>
    /// Converts both screen points like SetFingerFromScreenPos and lets the finger component
    /// animate between them; the finger's own position is not set here.
    /// </summary>
    public void SetFingerDragFromScreenPos(Vector3 screenPosition_l, Vector3 screenPosition_r, Vector3 offset, int id = 0)
    {
        UIWidget finger = GetTutorialFinger(true, id);
        if (null == finger)
        {
            return;
        }

        finger.gameObject.SetActive(true);
        finger.transform.parent = this.transform;

        DorroRa.UI.TutorialFinger fingerComp = finger.GetComponent<DorroRa.UI.TutorialFinger>();
        if (fingerComp != null)
        {
            fingerComp.PlayDraged(Panel.anchorCamera.ScreenToWorldPoint(screenPosition_l) + offset, Panel.anchorCamera.ScreenToWorldPoint(screenPosition_r) + offset);
        }
    }

    /// <summary>
    /// Lets the finger component hide itself; the object stays registered and is reused by the next
    /// SetFinger call.
    /// </summary>
    public void HideFinger(int id = 0)
    {
        DynamicObjectInfo info = GetDynamicObjectInfo("Tutorial_Finger", id);
        if (info == null)
        {
            return;
        }

        UIWidget finger = info.widget;
        DorroRa.UI.TutorialFinger fingerComp = finger.GetComponent<DorroRa.UI.TutorialFinger>();
        if (fingerComp != null)
        {
            fingerComp.Hide();
        }
    }

    /// <summary>
    /// Adds offset to the local position: (100,50,0) plus (10,0,0) gives (110,50,0).
    /// </summary>
    public void TranslateImage(string textureName, Vector3 offset, int id)
    {
        UIWidget texture = GetDynamicWidget(textureName, id);
        if (null != texture)
        {
            Vector3 pos = texture.transform.localPosition;
            pos += offset;
            texture.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Replaces the world rotation: angle turns about z, and invert adds 180° about y to mirror the
    /// image; angle 45 with invert gives Euler(0,180,45).
    /// </summary>
    public void RotateImage(string textureName, float angle, bool invert, int id)
    {
        UIWidget texture = GetDynamicWidget(textureName, id);
        if (null != texture)
        {
            float f = 0.0f;
            if (invert)
            {
                f = 180.0f;
            }
            texture.transform.rotation = Quaternion.Euler(0f, f, angle);
        }
    }

    /// <summary>
    /// Sets an absolute uniform local scale; repeated calls do not compound.
    /// </summary>
    public void ScaleImage(string textureName, float scale, int id)
    {
        UIWidget texture = GetDynamicWidget(textureName, id);
        if (null != texture)
        {
            texture.transform.localScale = Vector3.one * scale;
        }
    }

    /// <summary>
    /// With a TweenPosition attached, its object is deactivated before the component is destroyed;
    /// a LeanTween loop is cancelled, then the widget, taken as a UITexture, fades out.
    /// </summary>
    public void HideImage(string textureName, int id)
    {
        DynamicObjectInfo info = GetDynamicObjectInfo(textureName, id);
        if (info == null)
        {
            return;
        }

        UIWidget widget = info.widget;
        GameObject go = widget.gameObject;
        TweenPosition tweenPosition = go.GetComponent<TweenPosition>();
        if (null != tweenPosition)
        {
            tweenPosition.gameObject.SetActive(false);
            Destroy(tweenPosition);
            tweenPosition = null;
        }

        info.CallTweenReleaseAction();
        NGUIExtension.FadeOut((UITexture)widget, fadeSeconds);
    }

    /// <summary>
    /// Setting transform.parent keeps the world position, so the image stays where it is and then
    /// moves with linkedTarget.
    /// </summary>
    public void TranslateParentImage(string textureName, Transform linkedTarget, int id)
    {
        if (null == linkedTarget)
        {
            return;
        }

        UIWidget texture = GetDynamicWidget(textureName, id);
        if (null != texture)
        {
            texture.transform.parent = linkedTarget;
        }
    }

    /// <summary>
    /// Loops forever: each pass calls onLoopStart, snaps back to the start position captured once,
    /// and eases to `to` over `time` seconds with easeInOutQuad. On completion the pass restarts.
    /// tweenID is updated each pass, so the release action cancels whichever tween is running, and
    /// registering a loop replaces any earlier release action for the entry.
    /// </summary>
    public void TweenMoveImage(string textureName, float time, Vector3 to, int id, Action onLoopStart)
    {
        DynamicObjectInfo info = GetDynamicObjectInfo(textureName, id);
        if (null != info)
        {
            UIWidget widget = info.widget;
            GameObject targetObject = widget.gameObject;
            Vector3 from = targetObject.transform.localPosition;

            int tweenID = 0;
            Action tweenAction = null;
            tweenAction = () =>
            {
                if(onLoopStart != null)
                    onLoopStart();
                targetObject.transform.localPosition = from;
                tweenID = LeanTween.moveLocal(targetObject, to, time).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => { tweenAction(); }).id;
            };
            tweenAction();
            info.tweenReleaseAction = () =>
            {
                LeanTween.cancel(tweenID);
            };
        }
    }

    /// <summary>
    /// Uses an NGUI TweenPosition that ping-pongs between the current local position and `to` with
    /// the inspector curve; an existing component is reused and reconfigured. HideText or HideImage
    /// removes it.
    /// </summary>
    public void LobbyTweenMoveImage(string textureName, float time, Vector3 to, int id)
    {
        UIWidget widget = GetDynamicWidget(textureName, id);
        if (null != widget)
        {
            GameObject targetObject = widget.gameObject;
            Vector3 from = targetObject.transform.localPosition;
            TweenPosition tweenPosition = targetObject.GetComponent<TweenPosition>();
            if (null == tweenPosition)
            {
                tweenPosition = targetObject.AddComponent<TweenPosition>();
            }
            tweenPosition.from = from;
            tweenPosition.to = to;
            tweenPosition.style = UITweener.Style.PingPong;
            tweenPosition.animationCurve= tweenPositionCurve;
            tweenPosition.duration = time;
            tweenPosition.delay = 0;
        }
    }
    #endregion Load And Show

    /// <summary>
    /// Releases every registered list by iterating a snapshot of the keys, which unloads textures,
    /// destroys created objects and cancels tweens; it then clears the table, releases the three
    /// dialogs and calls the base method last.
    /// </summary>
    public override void OnClosePopup()
    {
        string[] keyArray = dynamicObjectsTable.KeyArray();
        foreach (var key in keyArray)
        {
            dynamicObjectsTable[key].Release();
        }
        dynamicObjectsTable.Clear();

        HideTouchIcon();
        HideMomo();
        normalDialog.Release();
        imageDialog.Release();
        inGameSimulationDialog.Release();

        base.OnClosePopup();
    }
    #endregion Bind method

    #region utility_method
    /// <summary>
    /// Returns the entry or null; an unknown name logs an error, but a missing id does not.
    /// </summary>
    DynamicObjectInfo GetDynamicObjectInfo(string textureName, int id) 
    {
        if (dynamicObjectsTable.ContainsKey(textureName) == false)
        {
            Logger.LogError("[TutorialPopup/GetDynamicObject]not found texture - " + textureName);
            return null;
        }

        DynamicObjectList list = dynamicObjectsTable[textureName];
        if (list.dic.ContainsKey(id))
        {
            return list.dic[id];
        }

        return null;
    }

    UIWidget GetDynamicWidget(string textureName, int id)
    {
        if (dynamicObjectsTable.ContainsKey(textureName) == false)
        {
            Logger.LogError("[TutorialPopup/GetDynamicObject]not found texture - " + textureName);
            return null;
        }

        DynamicObjectList list = dynamicObjectsTable[textureName];
        if (list.dic.ContainsKey(id))
        {
            return list.dic[id].widget;
        }

        return null;
    }

    /// <summary>
    /// The cast uses `as`, so asking for the wrong widget type returns null, such as a UILabel from
    /// an image entry.
    /// </summary>
    T DynamicObject<T>(string name, int id) where T : UIWidget
    {
        UIWidget obj = GetDynamicWidget(name, id);
        if (null != obj)
        {
            return obj as T;
        }
        return null;
    }

    /// <summary>
    /// Images created this way are always active.
    /// </summary>
    UITexture DynamicTexture(string textureName, int id)
    {
        return LoadImage(textureName, true, id);
    }
    #endregion utility_method

    #region Coroutine_method
    /// <summary>
    /// Yields one frame at a time until the current dialog reports a skip click; a current dialog
    /// must exist for the whole wait.
    /// </summary>
    public IEnumerator WaitUntilTouchDialogSkip()
    {
        while (CurrentDialog.IsSkipButtonClick() == false)
        {
            yield return null;
        }
    }
    #endregion Coroutine_method
    #region Inner Class

    /// <summary>
    /// One created object plus an optional tween stop; the stop action is cleared after it runs, so
    /// it runs at most once per registration.
    /// </summary>
    public class DynamicObjectInfo
    {
        public UIWidget widget;
        public Action tweenReleaseAction;

        public void CallTweenReleaseAction()
        {
            if (tweenReleaseAction != null)
            {
                tweenReleaseAction();
            }

            tweenReleaseAction = null;
        }

        /// <summary>
        /// Stops any tween before destroying the object.
        /// </summary>
        public void Release()
        {
            CallTweenReleaseAction();

            if (widget != null)
            {
                Destroy(widget.gameObject);
            }
            widget = null;
        }
    }

    /// <summary>
    /// Holds exactly one loaded resource (font, texture or prefab, chosen by the constructor) and
    /// the objects created from it by id.
    /// </summary>
    public class DynamicObjectList
    {
        public Texture texture = null;
        public UIFont font = null;
        public GameObject prefab = null;

        public System.Collections.Generic.Dictionary<int, DynamicObjectInfo> dic = new System.Collections.Generic.Dictionary<int, DynamicObjectInfo>();

        public DynamicObjectList(UIFont res)
        {
            this.font = res;
            texture = null;
            prefab = null;
        }

        public DynamicObjectList(Texture res)
        {
            this.texture = res;
            font = null;
            prefab = null;
        }

        public DynamicObjectList(GameObject res)
        {
            this.prefab = res;
            texture = null;
            font = null;
        }

        /// <summary>
        /// When the id already exists, the entry and its tweenReleaseAction are kept and only the
        /// widget is swapped.
        /// </summary>
        public void Add(int id, UIWidget widget)
        {
            if (dic.ContainsKey(id) == false)
            {
                DynamicObjectInfo info = new DynamicObjectInfo();
                info.widget = widget;
                dic.Add(id, info);
            }

            dic[id].widget = widget;
        }        

        /// <summary>
        /// Only a texture is unloaded through Resources.UnloadAsset; font and prefab references are
        /// just dropped. Each created object is then released and the dictionary cleared.
        /// </summary>
        public void Release()
        {
            if (texture != null)
            {
                Resources.UnloadAsset(texture);
            }
            texture = null;
            font = null;
            prefab = null;

            ForEach((info) => 
            {
                info.Release();
            });
            dic.Clear();
        }

        public void ForEach(Action<DynamicObjectInfo> onAction)
        {
            if (onAction == null)
            {
                return;
            }

            foreach (var kvPair in dic)
            {
                onAction(kvPair.Value);
            }
        }
    }

    /// <summary>
    /// One raycast candidate: the hit object, its NGUI depth used for sorting, and the hit point in
    /// the object's local space.
    /// </summary>
    private struct Hits
	{
        public GameObject _go;
        public float _depth;
        public Vector3 _localHit;
	}
	#endregion Inner Class
}
