/*
 * Moves this object with WASD at _speed units per second, relative to the yaw of a camera found
 * under its parent, then drops it onto the ground layer.
 */
using UnityEngine;

public class MapChecker : MonoBehaviour {
    private Transform _t;
    private Camera _camera;
    public float _speed = 6.0f;
	
    void Awake() {
        _t = transform;
        _camera = transform.parent.GetComponentInChildren<Camera>();
    }
	
    void Update () {
        if(null == _t || null == _camera)
            return;
		
        Vector3 dir = Vector3.zero;
        if(Input.GetKey(KeyCode.W))
            dir += Vector3.forward;
        if(Input.GetKey(KeyCode.S))
            dir += Vector3.back;
        if(Input.GetKey(KeyCode.A))
            dir += Vector3.left;
        if(Input.GetKey(KeyCode.D))
            dir += Vector3.right;
        // Only the yaw is kept, so camera pitch never tilts movement; diagonal input is not
        // normalised, so W plus D moves about 1.41 times faster.
        Vector3 r = new Vector3(0,_camera.transform.eulerAngles.y,0);
        dir = Quaternion.Euler(r)*dir;
        _t.position += dir * _speed * Time.deltaTime;
        RaycastHit hit;
        // The ray starts 10 units up and runs 20, finding ground within 10 units either way; if it
        // misses, the height is left unchanged.
        if(Physics.Raycast(_t.position + new Vector3(0, 10, 0), Vector3.down, out hit, 20, 1 << LayerMask.NameToLayer("ground"))) {
            Vector3 pos = _t.position;
            pos.y = hit.point.y;
            _t.position = pos;
        }
    }
}
