/*
 * Shows a parental gate that slides in from the right and confirms only when the OK button is held
 * for confirmDuration seconds. Touch events from the finger detectors record which finger went
 * down on the OK area; Update counts the hold down while that finger stays inside and resets it
 * when the finger leaves or lifts. A finished hold closes the popup through NewsGUI with the news
 * state, and the close button does so with the start state. Either way the popup then slides out
 * and disables itself.
 */
using UnityEngine;
using News;


public class ParentalPopup : MonoBehaviour
{
    /** duration a confirmation have to last (in seconds) */
    public float confirmDuration = 5.0f;

    public GUIStyle stylePopup;

    public GUIStyle stylePopupClose;

    public GUIStyle stylePopupCounter;

    public GUIStyle stylePopupOk;

 
    Rect rectPopup;
    Rect rectPopupClose;
    Rect rectPopupCounter;
    Rect rectPopupOk;
    /// <summary>
    /// OK button rectangle in screen coordinates, used to test finger positions; the other
    /// rectangles are relative to the popup group.
    /// </summary>
    Rect rectPopupOkAbs;

    string buttonText;
    string popupText;

    /// <summary>
    /// Index of the finger holding the OK button, or -1 when none is.
    /// </summary>
    int fingerIndex = -1;

    /// <summary>
    /// Slide progress, from 0 off screen to 1 in place.
    /// </summary>
    float counter = 0.0f;
    /// <summary>
    /// Seconds of holding still needed; reset to confirmDuration whenever the hold breaks.
    /// </summary>
    float confirmCounter = 99.0f;

    bool show = false;


	// Use this for initialization
	void Awake ()
    {
        confirmCounter = confirmDuration;
    }

	// Use this for initialization
    void Start ()
    {
        InitGUI();
	}

    void OnDestroy ()
    {
    }

    void OnEnable ()
    {
        // Subscribed on enable and removed in OnDisable, so the popup reacts to touches only while
        // enabled; both detectors must sit on the same object.
        gameObject.GetComponent<FingerDownDetector>().OnFingerDown += OnFingerDown;
        gameObject.GetComponent<FingerUpDetector>().OnFingerUp += OnFingerUp;

        confirmCounter = confirmDuration;
        fingerIndex = -1;

        counter = 0.0f;
        show = true;
    }

    void OnDisable()
    {
        gameObject.GetComponent<FingerDownDetector>().OnFingerDown -= OnFingerDown;
        gameObject.GetComponent<FingerUpDetector>().OnFingerUp -= OnFingerUp;
    }

    void OnFingerDown (FingerDownEvent _event)
    {
        // Only one finger is tracked: another touch is ignored while one is held.
        if (fingerIndex == -1 && GuiScaling.IsFingerInScaledRect (_event.Position, rectPopupOkAbs))
        {
            fingerIndex = _event.Finger.Index;
        }
    }
	
    void OnFingerUp (FingerUpEvent _event)
    {
        if (_event.Finger.Index == fingerIndex)
        {
            confirmCounter = confirmDuration;
            fingerIndex = -1;
        }
	}

	// Update is called once per frame
	void Update ()
    {
        if (show && counter < 1.0f)
        {
            // Rises at 2 per second, so sliding in takes half a second.
            counter = Mathf.Clamp01 (counter + 2.0f * Time.deltaTime);
        }
        else if (!show && counter > 0.0f)
        {
            counter -= 2.0f * Time.deltaTime;
            if (counter <= 0.0f)
            {
                // Once it has slid out, the component disables itself, which also unsubscribes the
                // finger handlers.
                enabled = false;
            }
        }

        if (fingerIndex >= 0)
        {
            if (GuiScaling.IsFingerInScaledRect(FingerGestures.GetFinger (fingerIndex).Position, rectPopupOkAbs))
            {
                confirmCounter -= Time.deltaTime;
            }
            else
            {
                // Sliding off the button restarts the full countdown.
                confirmCounter = confirmDuration;
            }
        }

        // The show check makes the close call happen only once.
        if (confirmCounter <= 0.0f && show)
        {
            NewsGUI.OnCloseParentalPopup (GuiState.news);
            show = false;
        }
    }


    public void Draw ()
    {
        GuiScaling.SetScaling (true);
        
        // Interpolates between the screen's right edge and the centered position, e.g. counter 0.5
        // places the popup halfway.
        float x = rectPopup.x * counter + GuiScaling.scaledWidth * (1.0f - counter);

        GUI.BeginGroup (new Rect (x, rectPopup.y, rectPopup.width, rectPopup.height), popupText, stylePopup);

        int depth = GUI.depth;
        GUI.depth = 10;

        if (fingerIndex >= 0)
        {
            // Shows the whole seconds left, rounded up, e.g. 4.3 shows 5 and 0.2 shows 1.
            GUI.Label (rectPopupCounter, ((int)confirmCounter + 1).ToString (), stylePopupCounter);
        }

        if (GUI.Button (rectPopupClose, string.Empty, stylePopupClose))
        {
            if (show)
            {
                NewsGUI.OnCloseParentalPopup (GuiState.start);

                FlurryHandler.LogEvent ("CloseParentalPopup");

                show = false;
            }
        }

        // The click result is not used; confirmation comes only from the timed hold in Update.
        GUI.Button (rectPopupOk, buttonText, stylePopupOk);
        
        GUI.depth = depth;

        GUI.EndGroup ();

        GuiScaling.SetScaling (false);
    }




    /// <summary>
    /// Centers the popup in the scaled screen, shifted by its right and bottom margins; the close
    /// button sits top right, and the counter and OK button are centered horizontally inside it.
    /// </summary>
    void InitGUI ()
    {
        // get size of the blocking background
        rectPopup = new Rect(((GuiScaling.scaledWidth - stylePopup.fixedWidth) * 0.5f) - stylePopup.margin.right,
                                ((GuiScaling.scaledHeight - stylePopup.fixedHeight) * 0.5f) - stylePopup.margin.bottom,
                                stylePopup.fixedWidth,
                                stylePopup.fixedHeight
                                );

        rectPopupClose = new Rect (rectPopup.width - stylePopupClose.fixedWidth - stylePopupClose.margin.right,
                                   stylePopupClose.margin.top,
                                   stylePopupClose.fixedWidth,
                                   stylePopupClose.fixedHeight
                                   );

        rectPopupCounter = new Rect ((rectPopup.width - stylePopupCounter.fixedWidth) * 0.5f - stylePopupCounter.margin.right,
                                    stylePopupCounter.margin.top,
                                    stylePopupCounter.fixedWidth,
                                    stylePopupCounter.fixedHeight
                                    );

        rectPopupOk = new Rect ((rectPopup.width - stylePopupOk.fixedWidth) * 0.5f - stylePopupOk.margin.right,
                                    stylePopupOk.margin.top,
                                    stylePopupOk.fixedWidth,
                                    stylePopupOk.fixedHeight
                                );


        rectPopupOkAbs = new Rect (rectPopupOk.x + rectPopup.x,
                                   rectPopupOk.y + rectPopup.y,
                                   rectPopupOk.width,
                                   rectPopupOk.height
                                   );
    }


    public void SetTexts (string _popupText, string _buttonText)
    {
        buttonText = _buttonText;
        popupText = _popupText;
    }

    public void Hide ()
    {
        show = false;
    }
}
