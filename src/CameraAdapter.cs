using System;
using UnityEngine;

/// <summary>
/// Keeps the designed width in view on screens narrower than the design resolution by widening
/// the camera of this object (field of view, or orthographic size); wider screens keep the
/// designed values.
/// </summary>
public class CameraAdapter : MonoBehaviour
{
    public float designWidth = 720f;
    public float designHeight = 1280f;

    private Camera _camera;
    private bool _captured;
    private float _designFov;
    private float _designSize;

    private void Awake()
    {
        Capture();
    }

    private void Capture()
    {
        if (_captured)
        {
            return;
        }

        _camera = GetComponent<Camera>();
        if (_camera == null)
        {
            return;
        }

        _designFov = _camera.fieldOfView;
        _designSize = _camera.orthographicSize;
        _captured = true;
    }

    public void Recaculate()
    {
        Capture();
        if (!_captured || Screen.height <= 0 || designHeight <= 0)
        {
            return;
        }

        float aspect = (float)Screen.width / Screen.height;
        float designAspect = designWidth / designHeight;
        float ratio = aspect < designAspect ? designAspect / aspect : 1f;
        if (_camera.orthographic)
        {
            _camera.orthographicSize = _designSize * ratio;
        }
        else
        {
            double halfTan = Math.Tan(_designFov * Math.PI / 360.0) * ratio;
            _camera.fieldOfView = (float)(Math.Atan(halfTan) * 360.0 / Math.PI);
        }
    }
}
