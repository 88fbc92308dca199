/*
 * Editor helper that builds a grid of BaseHold instances under pivot, one child GameObject per
 * column. Running "Execute" from the context menu replaces the previous root, creates the column
 * objects, then fills each column bottom to top.
 */
using UnityEngine;

public class Tool_MakeBaseHolds : MonoBehaviour {

	public BaseHold baseHoldPrefab;
	private GameObject root;

	BaseHold[][] _baseholds;
	public Transform pivot;

	[ContextMenu("Execute")]
	public void CreateBaseHolds(){
		// Only works outside play mode, where DestroyImmediate is used.
		if( Application.isPlaying ){
			return;
		}

		if( root != null ){
			Object.DestroyImmediate( root );
		}
		root = new GameObject("Root");
		root.transform.parent = pivot;
		root.transform.localPosition = Vector3.zero;
		for(int i=0; i<_line.Length; i++){
			_line[i] = new GameObject();
			_line[i].transform.parent = root.transform;
			_line[i].transform.localPosition = Vector3.zero;
			_line[i].name = string.Format("line[{0}]", i );
			_line[i].layer = 14;
		}

		_baseholds = null;
		_baseholds = new BaseHold[Stage.MAX_BASE_WIDTH][];

		for( int x = 0; x < _baseholds.Length; x++ ){
			_baseholds[x] = new BaseHold[Stage.MAX_BASE_HEIGHT];

			for( int y = 0; y < _baseholds[x].Length; y++ ){
				_baseholds[x][y] = Object.Instantiate(baseHoldPrefab) as BaseHold;
				_baseholds[x][y].name = string.Format("Base[{0}][{1}]", x, y );
				_baseholds[x][y].transform.parent = _line[x].transform;
                _baseholds[x][y].SetXY(x, y);
				bool odd = false;
				// Odd columns are shifted down half a row, staggering the grid: x = 1, y = 2 lands
				// at (BASE_DIS_X, 2 × BASE_DIS_Y − BASE_DIS_Y_HALF).
				if( x%2 == 1 ){
					odd =true;
				}
				if( odd ){
				    _baseholds[x][y].transform.localPosition = new Vector3(x * Stage.BASE_DIS_X, y * Stage.BASE_DIS_Y - Stage.BASE_DIS_Y_HALF);
					_baseholds[x][y].isOdd = true;
				}else{
				    _baseholds[x][y].transform.localPosition = new Vector3(x * Stage.BASE_DIS_X, y * Stage.BASE_DIS_Y);
					_baseholds[x][y].isOdd = false;
				}
			}
		}
	}

	/// <summary>
	/// Sized to MAX_BASE_WIDTH, the same as the grid's outer array, so _line[x] exists for every
	/// column x.
	/// </summary>
	GameObject[] _line = new GameObject[Stage.MAX_BASE_WIDTH];
}
