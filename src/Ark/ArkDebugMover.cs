/*
 * Lets touch gestures move, resize, reset and show or hide the on-screen GUIText held by ArkDebug.
 * Each frame, Update picks one branch by touch count. One finger drags the text, two moving
 * fingers pinch to change its font size, four restore the stored position and font size, and five
 * toggle visibility. The toggle has a half-second cooldown tracked across frames. Each branch
 * checks ArkDebug.GuiText for null before changing it.
 */
using UnityEngine;

namespace Ark
{
// ============================================================================
public class ArkDebugMover : ArkSingletonBehavior<ArkDebugMover>
{
	private float touchDelta;
    private float speedTouch0;
    private float speedTouch1;
    /// <summary>
    /// Seconds since the last visibility toggle; Update adds every frame's deltaTime to it, and the
    /// five-finger branch sets it back to zero.
    /// </summary>
    private float intervalSinceLastSwitch=0;
	
    public float textMoveSpeed = 0.1f;
	public int textScaleSpeed = 3;
    /// <summary>
    /// These initializers copy ArkDebug's defaults when the component is created, and the
    /// four-finger reset later restores them.
    /// </summary>
    public Vector3 resetPosition = new Vector3(ArkDebug.PosX, ArkDebug.PosY, 0);
    public int resetFontSize = ArkDebug.FontSize;

    //runtime min pinch speed allowed
    private float minPinchSpeed = 5.0f;
    //distance needed between the touches to result in a zoom
    private float varianceInDistances = 1.0f;

    private Vector2 prevDist = new Vector2(0,0);
    private Vector2 curDist = new Vector2(0,0);
    private float minVisbilitySwitchInterval = .5f;

	/// <summary>
	/// Both accessors go straight to ArkDebug.GuiText, so the text object must already exist.
	/// </summary>
	public bool logVisibility
    {
        get { return ArkDebug.GuiText.enabled; }
        set { ArkDebug.GuiText.enabled = value; }
    }

    // ========================================================================
    // Unity EventMethods
    // ========================================================================
    void Update()
    {
        intervalSinceLastSwitch += Time.deltaTime;
        //moving a single finger on the text should move it
        if(Input.touchCount == 1)
        {
            // Finger movement in pixels times frame time, then scaled by textMoveSpeed; the
            // Vector2 becomes a Vector3 with z = 0. Example: delta (20,0), deltaTime 0.02 and
            // speed 0.1 move the text 0.04 in x.
            Vector3 speed = Input.touches[0].deltaPosition * Time.deltaTime;
            if (ArkDebug.GuiText != null)
                ArkDebug.GuiText.transform.position += speed*textMoveSpeed;
        }
        else if(Input.touchCount == 2 && Input.GetTouch(0).phase == TouchPhase.Moved &&
            Input.GetTouch(1).phase == TouchPhase.Moved)
        {
            //pinch to zoom
            {
                curDist = Input.GetTouch(0).position-Input.GetTouch(1).position;

                // Subtracting each touch's deltaPosition gives where that finger was on the
                // previous frame, so this is last frame's separation.
                prevDist = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);

                //find the diff
                touchDelta = curDist.magnitude - prevDist.magnitude;

                //calculate the speed of the touch
                speedTouch0 = Input.GetTouch(0).deltaPosition.magnitude/Input.GetTouch(0).deltaTime; 
                // Each finger's speed in pixels per second, compared below against minPinchSpeed.
                speedTouch1 = Input.GetTouch(1).deltaPosition.magnitude/Input.GetTouch(1).deltaTime;

                // Since varianceInDistances is 1, this holds when the separation shrank or stayed
                // the same. Example: 110 to 100 gives touchDelta -10, so fontSize drops by
                // textScaleSpeed (3) if either finger is fast enough.
                if( touchDelta+varianceInDistances <= 1)
                {
                    if ( speedTouch0 > minPinchSpeed || speedTouch1 > minPinchSpeed)
                    {
                        //move away
                        if (ArkDebug.GuiText != null)
                            ArkDebug.GuiText.fontSize -= textScaleSpeed;
                    }
                }
                // This is the exact opposite of the test above, so any growth in separation
                // enlarges the font instead.
                if ( touchDelta + varianceInDistances > 1)
                {
                    if (speedTouch0 > minPinchSpeed || speedTouch1 > minPinchSpeed)
                    {

                        //move closer
                        if (ArkDebug.GuiText != null)
                            ArkDebug.GuiText.fontSize += textScaleSpeed;
                    }
                }
            }
        }
        //reset text to original size and position
        else if(Input.touchCount == 4)
        {
            if (ArkDebug.GuiText != null)
            {
                // This restores localPosition, while the one-finger drag moves position.
                ArkDebug.GuiText.transform.localPosition = resetPosition;
                ArkDebug.GuiText.GetComponent<GUIText>().fontSize = resetFontSize;
            }
        }
        else if(Input.touchCount == 5)
        {
            //toggle visibility
            if (intervalSinceLastSwitch > minVisbilitySwitchInterval)
            {
                // Restarting the timer means five fingers held down flip visibility at most once
                // per half second instead of every frame.
                intervalSinceLastSwitch = 0;
            
                if (ArkDebug.GuiText != null)
                {
                    logVisibility = !logVisibility;
                }
             }
        }
    }
}
// ============================================================================
} // end of namespace Ark
