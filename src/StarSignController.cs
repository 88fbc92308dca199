/*
 * Drives a constellation sign reveal: Awake moves each colour grouping to its changed colour,
 * UpdateData scales the root and writes the chapter title, and Play reverses the colours over
 * fDelayTime before starting every listed Animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarSignController : MonoBehaviour
{
    [SerializeField]
    private Transform Root;

    [SerializeField]
    private UILabel titleText;

    [SerializeField]
    private List<UIWidgetColorGrouping> colorGroupings = new List<UIWidgetColorGrouping>();

    [SerializeField]
    private List<Animation> animations = new List<Animation>();

    [SerializeField]
    private float fDelayTime = 0.5f;

    [SerializeField]
    private float scale = 1.0f;

    void Awake()
    {
        // Groupings already changed are skipped so Awake does not apply the colour twice.
        if (colorGroupings != null && colorGroupings.Count > 0)
        {
            for (int i = 0; i < colorGroupings.Count; i++)
            {
                if (colorGroupings[i] != null && colorGroupings[i].IsChangedColor == false)
                {
                    colorGroupings[i].ChangedColor();
                }
            }
        }
    }

    void Update()
    {
    }

    public void AddAnimation(Animation anim)
    {
        animations.Add(anim);
    }

    public void SetTitleText(UILabel label)
    {
        titleText = label;
    }

    public void UpdateData(int chapterLevel)
    {
        if (null != Root)
        {
            // Scales x and y by scale and keeps z at 1.
            Root.localScale = new Vector3(scale, scale, 1.0f);
        }

        var indexText = StringHelper.ColorToHex(DiaryStarViewController.ConstellationIndexText);
        var titleColor = Momo.ConstantValues.Colors.ConstellationTitleColor;
        // Same NGUI colour markup as the lobby title, with the constellation chapter title as the
        // name.
        titleText.text = string.Format("[{0}]#{1} [{2}]{3}", indexText, chapterLevel, titleColor, DorroRa.Name.ConstellationChapterTitle(chapterLevel));
    }

    public void Play()
    {
        // Counts reversal callbacks, and the animations start only when the count reaches the
        // number of groupings; e.g. three groupings need three callbacks. With no groupings they
        // start at once.
        int reversedCount = 0;
        if (colorGroupings != null && colorGroupings.Count > 0)
        {
            for (int i = 0; i < colorGroupings.Count; i++)
            {
                if (colorGroupings[i].IsChangedColor)
                {
                    colorGroupings[i].ReversedColor(fDelayTime, ()=> 
                    {
                        reversedCount++;
                        if(colorGroupings.Count == reversedCount)
                        {
                            PlayAnimation();
                        }
                    });
                }
            }
        }
        else
        {
            PlayAnimation();
        }
    }

    void PlayAnimation()
    {
        for (int i = 0; i < animations.Count; i++)
        {
            animations[i].Play();
        }
    }
}
