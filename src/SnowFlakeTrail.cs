/*
 * Stores an angle and turns the anchor about Z to that angle minus 90, so 90 gives zero rotation.
 */
using UnityEngine;
public class SnowFlakeTrail : MonoBehaviour {
    public GameObject _anchor;
    float _angle;
    public float angle {
        get { return _angle; }
        set {
            _angle = value;
            _anchor.transform.localEulerAngles = new Vector3(0, 0, _angle - 90);
        }
    }
    private void OnDestroy() {
        _anchor = null;
    }
}
