using UnityEngine;

/// <summary>
/// An object of the lobby map that the map editor edits in place: selected with a mark, moved, turned
/// towards the pointer and scaled from the transform saved when the drag began, and shown with its
/// values (depth, stage position) in two input fields. The Fixed flags lock each kind of edit.
/// </summary>
public class UIObject : MonoBehaviour
{
	[SerializeField] protected UIWidget _background;
	[SerializeField] protected GameObject _selectMark;
	[SerializeField] protected GameObject _valueRoot;
	[SerializeField] protected UIInput _ipValue1;
	[SerializeField] protected UIInput _ipValue2;

	public bool FixedObject;
	public bool FixedPosition;
	public bool FixedRotation;
	public bool FixedScale;

	protected Texture texture;
	protected Vector3 _currentPosition;
	protected Vector3 _currentRotation;
	protected Vector3 _currentScale = Vector3.one;
	protected int _stagePos;
	protected int _currentDepth;

	// Animation settings of the object's image, kept for its data.
	protected bool _usingAnimFile;
	protected string _animFileName = string.Empty;
	protected int _animPivot;
	protected bool _usingSpriteAnimation;
	protected int _spriteAnimationFrameIndex;
	protected int _spriteAnimationFramerate = 30;
	protected string _spriteAnimationNamePrefix = string.Empty;
	protected bool _spriteAnimationLoop = true;

	Vector3 _savedWorldPosition;
	Vector3 _savedScale = Vector3.one;

	protected virtual void Awake()
	{
		Initialze();
	}

	protected virtual void Initialze()
	{
		SaveTransform();
		UnSelectObj();
	}

	public virtual void Reset()
	{
		_stagePos = 0;
		_currentDepth = 0;
		UnSelectObj();
	}

	/// <summary>Takes the present transform as the base of the next move or scale.</summary>
	public void SaveTransform()
	{
		_savedWorldPosition = transform.position;
		_savedScale = transform.localScale;
		_currentPosition = transform.localPosition;
		_currentRotation = transform.localEulerAngles;
		_currentScale = transform.localScale;
	}

	public void SelectObj()
	{
		if (_selectMark != null)
			_selectMark.SetActive(true);
	}

	public void UnSelectObj()
	{
		if (_selectMark != null)
			_selectMark.SetActive(false);
		if (_valueRoot != null)
			_valueRoot.SetActive(false);
	}

	/// <summary>Moves by dist (world units) from the saved position.</summary>
	public virtual void MoveObject(Vector3 dist)
	{
		transform.position = _savedWorldPosition + dist;
		_currentPosition = transform.localPosition;
	}

	/// <summary>Turns the object about z so that it points at the pointer.</summary>
	public virtual void RotateObject()
	{
		Camera cam = UICamera.mainCamera;
		Vector3 pointer = cam != null ? cam.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition;
		Vector3 dir = pointer - transform.position;
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f;
		transform.localEulerAngles = new Vector3(0f, 0f, angle);
		_currentRotation = transform.localEulerAngles;
	}

	/// <summary>Scales evenly by dist from the saved scale (never below a tenth).</summary>
	public virtual void ScaleObject(float dist)
	{
		float scale = Mathf.Max(0.1f, _savedScale.x + dist);
		transform.localScale = new Vector3(scale, scale, 1f);
		_currentScale = transform.localScale;
	}

	/// <summary>Shows the depth and stage position in the value fields.</summary>
	public virtual void ShowValueObject()
	{
		if (_valueRoot != null)
			_valueRoot.SetActive(true);
		if (_ipValue1 != null)
			_ipValue1.value = _currentDepth.ToString();
		if (_ipValue2 != null)
			_ipValue2.value = _stagePos.ToString();
	}

	/// <summary>Shows the value fields only (hides them again with the selection).</summary>
	public virtual void IndicateValueObject()
	{
		if (_valueRoot != null)
			_valueRoot.SetActive(!_valueRoot.activeSelf);
	}
}
