/*
 * Draws an outline or drop shadow behind a tk2dTextMesh using up to four child copies of it.
 * OnValidate creates the copies if none exist, copies the main mesh's text and layout onto them,
 * and then places or hides each one by decoration type and size. Update keeps the copies' text in
 * step with the main mesh, and Color and SetAlpha recolor only the copies.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(tk2dTextMesh))]
public class tk2dTextMeshDeco : MonoBehaviour
{
	private enum eTextDecoType
	{
		None,
		Outline,
		Shadow,
	}

	[SerializeField]
	private eTextDecoType _decorationType;

	/// <summary>
	/// This property is write-only: it stores the color and pushes it to every copy, leaving the
	/// main mesh's color untouched.
	/// </summary>
	public Color Color
    {
        set {
            _color = value;
			for (int i = 0; i < _textDecorations.Count; i++)
			{
				_textDecorations[i].color = value;
			}
        }
    }

	[SerializeField]
	private Color _color = Color.white; 
    [SerializeField]
    private float _size;

	private tk2dTextMesh _textMesh;
	private Renderer _mainRenderer;

	/// <summary>
	/// Only the alpha of the stored decoration color changes; its RGB values are kept.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		_color.a = alpha;
		Color = _color;
	}

    [SerializeField]
    [HideInInspector]
	private List<tk2dTextMesh> _textDecorations = new List<tk2dTextMesh>();

	private void OnEnable()
	{
		_textMesh = GetComponent<tk2dTextMesh>();
		_mainRenderer = GetComponent<Renderer>();
	}

	private string _currDecoText;
	private void Update()
	{
		// The strings are compared so that copies are reassigned only on frames where the text
		// actually changed.
		if (_textMesh != null && !string.Equals(_textMesh.text, _currDecoText))
		{
			_currDecoText = _textMesh.text;
			_textDecorations.ForEach(delegate (tk2dTextMesh x)
			{
				x.text = _currDecoText;
			});
		}
	}

	private void OnValidate()
	{
		if (_textMesh == null)
		{
			_textMesh = GetComponent<tk2dTextMesh>();
			_mainRenderer = GetComponent<Renderer>();
		}
		// The loop runs backwards so RemoveAt skips no entries, dropping those whose objects no
		// longer exist.
		for (int i = _textDecorations.Count -1; i >=0; i--)
		{
			if (_textDecorations[i] == null)
			{
				_textDecorations.RemoveAt(i);
			}
		}
        // Copies are created only when the list is empty, so a list with fewer than four survivors
        // is not refilled.
        if (_textDecorations.Count == 0)
        {
            for (int i = 0; i < 4; i++)
            {
				GameObject decoTextObject = new GameObject("Decoration");
				tk2dTextMesh mesh = decoTextObject.AddComponent<tk2dTextMesh>();
				decoTextObject.transform.parent = transform;
				decoTextObject.layer = _textMesh.gameObject.layer;
                _textDecorations.Add(mesh);
            }
        }

        if (_textMesh != null)
        {
            for (int i = 0; i < _textDecorations.Count; i++)
            {
				_textDecorations[i].text = _textMesh.text;
				_textDecorations[i].anchor = _textMesh.anchor;
				_textDecorations[i].Spacing = _textMesh.Spacing;
				_textDecorations[i].LineSpacing = _textMesh.LineSpacing;
				// The copies sit one below the main mesh's sorting order, so they draw behind the
				// text.
				_textDecorations[i].SortingOrder = _textMesh.SortingOrder - 1;
				_textDecorations[i].scale = _textMesh.scale;
				_textDecorations[i].font = _textMesh.font;
				_textDecorations[i].color = _color;

				Renderer renderer = _textDecorations[i].GetComponent<Renderer>();
				if (renderer != null)
				{
					renderer.sortingLayerName = _mainRenderer.sortingLayerName;
				}

                switch (_decorationType)
                {
                case eTextDecoType.None:
					_textDecorations[i].gameObject.SetActive(false);
                    break;

                // With a _size of 2, the outline copies sit at (2,0), (-2,0), (0,2) and (0,-2).
                case eTextDecoType.Outline:
                {
                    switch (i)
                    {
                    case 0: // ┓
						_textDecorations[i].gameObject.SetActive(true);
						_textDecorations[i].transform.localPosition = new Vector3(_size, 0);
                        break;
                    case 1: // ┗
						_textDecorations[i].gameObject.SetActive(true);
						_textDecorations[i].transform.localPosition = new Vector3(-_size, 0);
                        break;
                    case 2: // ┛
						_textDecorations[i].gameObject.SetActive(true);
						_textDecorations[i].transform.localPosition = new Vector3(0, _size);
                        break;
                    case 3: // ┏
						_textDecorations[i].gameObject.SetActive(true);
						_textDecorations[i].transform.localPosition = new Vector3(0, -_size);
                        break;
                    default:
						_textDecorations[i].gameObject.SetActive(false);
                        break;
                    }
                }
                    break;

                // The shadow uses only the right and downward offsets, and copies 2 and 3 are
                // hidden.
                case eTextDecoType.Shadow:
                {
                    switch (i)
                    {
                    case 0: // ┓
						_textDecorations[i].gameObject.SetActive(true);
						_textDecorations[i].transform.localPosition = new Vector3(_size, 0);
                        break;
                    case 1: // ┗
						_textDecorations[i].gameObject.SetActive(true);
						_textDecorations[i].transform.localPosition = new Vector3(0, -_size);
                        break;
                    default:
						_textDecorations[i].gameObject.SetActive(false);
                        break;
                    }
                }
                    break;
                }
            }
        }
	}
}
