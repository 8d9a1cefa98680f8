// Stand-in for the FingerGestures input library: finger 0 is the engine stand-in's pointer, with its
// position in screen pixels, origin bottom-left. The detectors raise their event in the frame the
// finger goes down or up. Hover is a raycast of the engine's, so the host sends "OnFingerHover".
using UnityEngine;

public class FingerGestures
{
    public class Finger
    {
        public int Index;
        public Vector2 Position;
    }

    public static Finger GetFinger(int _index)
    {
        return new Finger { Index = _index, Position = new Vector2(EngineHost.pointer.x, Screen.height - EngineHost.pointer.y) };
    }
}

public class FingerDownEvent
{
    public FingerGestures.Finger Finger;
    public Vector2 Position { get { return Finger.Position; } }
}

public class FingerUpEvent
{
    public FingerGestures.Finger Finger;
}

public enum FingerHoverPhase { Enter, Exit }

public class FingerHoverEvent
{
    public FingerHoverPhase Phase;
}

public class FingerDownDetector : MonoBehaviour
{
    public event System.Action<FingerDownEvent> OnFingerDown;

    void Update()
    {
        if (EngineHost.wentDown && OnFingerDown != null)
        {
            OnFingerDown(new FingerDownEvent { Finger = FingerGestures.GetFinger(0) });
        }
    }
}

public class FingerUpDetector : MonoBehaviour
{
    public event System.Action<FingerUpEvent> OnFingerUp;

    void Update()
    {
        if (EngineHost.released && OnFingerUp != null)
        {
            OnFingerUp(new FingerUpEvent { Finger = FingerGestures.GetFinger(0) });
        }
    }
}
