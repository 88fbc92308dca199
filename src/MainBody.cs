using UnityEngine;

using Momo;
using static Momo.ConstantValues;

public class MainBody : DamagePoint
{
	///<summary>가운데를 기준으로 대상물을 회전시킴.</summary>
	[SerializeField] protected UnityEngine.Transform _anchor = null;

	// 보스의 구성이 쌍대칭인지 정함.

	private bool _isBisymmetry = false;
	public virtual bool isBisymmetry
	{
		get { return this._isBisymmetry; }
		set
		{
			this._isBisymmetry = value;
			// A bisymmetric boss is mirrored by turning the anchor 180 degrees about Y. Without an
			// anchor, only the flag is stored.
			if (this._anchor)
			{
				if (this._isBisymmetry)
				{
					this._anchor.localEulerAngles = new UnityEngine.Vector3(0f, 180f, 0f);
				}
				else
				{
					this._anchor.localEulerAngles = new UnityEngine.Vector3(0f, 0f, 0f);
				}
			}
		}
	}

	private int _durability = 0;

	public virtual int durability
	{
		get
		{
			return this._durability;
		}
		set
		{
			// Negative values are stored as 0.
			this._durability = Mathf.Max(0, value);
		}
	}

	[SerializeField] protected BaseHold _basehold = null;
	public BaseHold basehold
	{
		get
		{
			return this._basehold;
		}
		set
		{
			this._basehold = value;
		}
	}

	[SerializeField] private Stage _stage = null;
	public Stage stage
	{
		get
		{
			return this._stage;
		}
		set
		{
			this._stage = value;
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		this._basehold = null;
		this._anchor = null;
	}

	/// <summary>
	/// Mainbody의 초기화
	/// </summary>
	/// <param name="isBisym">Is bisym.</param>
	public virtual void Init(Stage s, BaseHold b, bool isBisym = false)
	{
		Logger.Log("Init " + isBisym);
		this._damage = 2;
		this._stage = s;
		this._basehold = b;
		// Assigned through the property so the anchor rotation is applied.
		this.isBisymmetry = isBisym;
	}

	/// <summary>
	/// 드러난 부분에 대한 연출용 알파값 처리를 수행합니다.
	/// </summary>
	/// <param name="a">알파 값.</param>
	/// <param name="radian">라디안 값.</param>
	/// <param name="isRising">연출 상승(Rising) 또는 하강(Property) 여부.</param>
	public virtual void SetExposedEffectAlpha(float a, float radian, bool isRising)
	{
		// 이GameObject에서 수행할 코드 <- abstract
	}

	/// <summary>
	/// 클리어 연출
	/// </summary>
	public virtual bool CheckClear()
	{
		// A body without an override never counts as cleared.
		return false;
	}
}
