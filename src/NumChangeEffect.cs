using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Rolls the number shown by a text object up or down to a new value: every interval seconds it
/// moves by the part step of the whole change (0.05 gives 20 moves), then the effect goes back to
/// the pool.
/// </summary>
public class NumChangeEffect
{
    private static readonly Stack<NumChangeEffect> _pool = new Stack<NumChangeEffect>();

    private GObject _text;
    private bool _separator;
    private float _interval;
    private float _step;
    private long _current;
    private long _target;
    private long _delta;
    private int _version;

    public static NumChangeEffect Get()
    {
        return _pool.Count > 0 ? _pool.Pop() : new NumChangeEffect();
    }

    /// <summary>
    /// The roll starts from the number the text shows now (0 if it shows none). separator groups
    /// thousands ("12,345").
    /// </summary>
    public void Init(GObject text, bool separator, float interval, float step)
    {
        _version++;
        _text = text;
        _separator = separator;
        _interval = interval;
        _step = step;
        long shown;
        _current = text != null && long.TryParse(text.text?.Replace(",", ""), out shown) ? shown : 0;
        _target = _current;
    }

    public void SetStartValue(long value = 0)
    {
        _current = value;
        Show(value);
    }

    public void SetValue(long value)
    {
        _target = value;
        long diff = _target - _current;
        if (diff == 0 || _text == null || _interval <= 0 || _step <= 0 || _step >= 1)
        {
            _current = _target;
            Show(_target);
            Release();
            return;
        }

        long abs = diff < 0 ? -diff : diff;
        _delta = (long)System.Math.Ceiling(abs * (double)_step);
        if (_delta < 1)
        {
            _delta = 1;
        }

        _version++;
        Next(_version);
    }

    private void Next(int version)
    {
        GTween.DelayedCall(_interval).SetTarget(_text).OnComplete(() => Tick(version));
    }

    private void Tick(int version)
    {
        if (version != _version || _text == null || _text.isDisposed)
        {
            return;
        }

        if (_current < _target)
        {
            _current = System.Math.Min(_current + _delta, _target);
        }
        else
        {
            _current = System.Math.Max(_current - _delta, _target);
        }

        Show(_current);
        if (_current == _target)
        {
            Release();
        }
        else
        {
            Next(version);
        }
    }

    private void Show(long value)
    {
        if (_text != null && !_text.isDisposed)
        {
            _text.text = _separator ? value.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) : value.ToString();
        }
    }

    private void Release()
    {
        _version++;
        _text = null;
        _pool.Push(this);
    }
}
