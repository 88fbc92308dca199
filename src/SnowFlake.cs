/*
 * Drives a snowflake sprite: frozen picks one of four frames, and isDamaged shrinks it.
 */
using Momo;
using UnityEngine;

public class SnowFlake : MonoBehaviour
{
    tk2dSprite _sprite;
    const int MaxFrozen = 3;
    int _frozen = 0;
    bool _isDamaged = false;

    public int frozen
    {
        get
        {
            return _frozen;
        }

        // Clamps to 0..3 and shows frame frozen + 1, so setting 5 shows frame 4.
        set
        {
            _frozen = value;
            _frozen = Mathf.Clamp(_frozen, 0, MaxFrozen);
            string newSpriteName = string.Format(SpriteNames.Block.SnowFlakeNameFormat, _frozen + 1);
            _sprite.SetSprite(newSpriteName);
        }
    }

    public bool isFullFrozen
    {
        get { return _frozen == MaxFrozen; }
    }

    public bool isDamaged
    {
        get
        { return _isDamaged; }

        // Damaged scales the sprite to 0.8 on x and y; otherwise scale returns to 1.
        set
        {
            _isDamaged = value;

            Vector3 scale = Vector3.one;

            if (_isDamaged)
            {
                scale.x = 0.8f;
                scale.y = 0.8f;
            }

            _sprite.gameObject.transform.localScale = scale;
        }
    }

    /// <summary>
    /// Caches the sprite both setters rely on.
    /// </summary>
    void Awake()
    {
        _sprite = gameObject.GetComponent<tk2dSprite>();
    }
}
