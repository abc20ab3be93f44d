using LunyTools;
using UnityEngine;

/// <summary>
/// Bar whose golden fill grows from the left edge to full width over a given time, then destroys
/// itself.
/// </summary>
public class ProgressBar : MonoBehaviour {

    public int m_GoldenBarWidth;

    GameObject m_GoldenBar;

    SpriteRenderer m_SPRenderer;
    SpriteRenderer m_SPRendererGoldenBar;

    float m_Width;

    bool m_LastAreProgressBarsOn;

    private bool m_isStand;

    //this is a world offset
    Vector3 m_CreatureOffset= new Vector3(0f, 30f, 0f);
    /// <summary>
    /// World offsets that lift the bar above creatures (30) or stands (40).
    /// </summary>
    Vector3 m_StandOffset = new Vector3(0f, 40f, 0f);
	
	// Use this for initialization
	void Awake () {
        
        //find to two objects
        foreach (Transform t in transform) {

            // A child named "GoldenBar" is required; without it Awake fails below.
            switch (t.name) {
                case "GoldenBar":
                    m_GoldenBar = t.gameObject;
                    break;
            }
        }

        //get there sprite renderer
        m_SPRenderer = gameObject.GetComponent<SpriteRenderer>();
        m_SPRendererGoldenBar = m_GoldenBar.GetComponent<SpriteRenderer>();

        //init the material
        MaterialAlpha(0);
        
        //we can define a offset between the texture and the result offset - because there are texts above which are not counted
        if (m_GoldenBarWidth == 0) {
            // Width 0 means the golden bar's sprite width is used; otherwise the set width leaves
            // out surrounding text.
            m_Width = m_GoldenBar.renderer.bounds.size.x;
        }
        //otherwise we take the special offset (i.e. if the golden bar has some text around)
        else {
            m_Width = m_GoldenBarWidth;
        }
        //init the size of the golden bar
        m_GoldenBar.transform.localScale = new Vector3(0f, 1f, 1f);

        //position it at the start of the progress
        m_GoldenBar.transform.position = new Vector3( -m_Width/2f , 0f, 0f) + transform.position;

        m_isStand = false;
	}


    /// <summary>
    /// Activates the progress bar to the new position with a fixed duration
    /// </summary>
    /// <param name="position">the world position over which to be placed</param>
    /// <param name="time">time needed to be sufficient</param>
    /// <param name="isStand">if this is a stand an appropiate offset is chosen</param>
    /// <param name="isMouseOnObject"></param>
    public void ActivateProgressBar(Vector3 position, float time, bool isStand = false, bool isMouseOnObject = true) {

        //set position
        if (!isStand) {
            SetPosition(position + m_CreatureOffset);
        } 
        else {
            SetPosition(position + m_StandOffset);
          
        }
        //set the total time
        SetTime(time);

        //set the progress bars to be stands if so
        m_isStand = isStand;
        //shows by default (if it is not a stand)
        m_LastAreProgressBarsOn = Singleton<SaveManager>.Instance.AreProgressBarsOn;
        // but respects settings of user:
        if (!isMouseOnObject && !m_LastAreProgressBarsOn) { // Always show on mouse over object (cursor !)
            Utils.LeanFadeTo(gameObject, 0, 0, true);
        } else {
            Utils.LeanFadeTo(gameObject, 1, 0);
        }
    }

    public void Update() {
        // Only stand bars follow a change of the setting while they run.
        if (m_isStand) {
            // when it's a stand it can be that we re-enabled the progress bar in the interjacant, in this case we need to show it again
            if (m_LastAreProgressBarsOn != Singleton<SaveManager>.Instance.AreProgressBarsOn) {
                m_LastAreProgressBarsOn = !m_LastAreProgressBarsOn;

                if (m_LastAreProgressBarsOn) {
                    Utils.LeanFadeTo(gameObject, 1, 0.1f);
                }
                else {
                    Utils.LeanFadeTo(gameObject, 0, 0.1f);
                }
            }
        }
    }

    //set the position - everything is relative to it
    public void SetPosition(Vector3 position) {
        //position assignment
        transform.position = position;
        return;
    } 

    /// <summary>
    /// Set the completion time for the progress bar, it is growing from start to end within the given time.
    /// </summary>
    /// <param name="time">total animation time </param>
    public void SetTime(float time) {
        //hard coded completion time - but can be changed
        //completion time for movement, note the move tween could get overridden with another leantween move animation which is also fine
        LeanTween.move(m_GoldenBar, transform.position, time).setOnComplete(OnFinishMove);
        //completion time for scaling
        LeanTween.scale(m_GoldenBar, Vector3.one, time);
    }

    //shows the object
    public void Show() { // Support functions for external display mode
        // Show and Hide act only when bars are off globally; otherwise the bar is always visible.
        if(!Singleton<SaveManager>.Instance.AreProgressBarsOn){ // Don't show for setting for individual bars!
            Utils.LeanFadeTo(gameObject, 1, 0.1f);
        }
    }

    // hides the object
    public void Hide() { // Support functions for external display mode
        if (!Singleton<SaveManager>.Instance.AreProgressBarsOn) { // Probably key shiz
            Utils.LeanFadeTo(gameObject, 0, 0.1f);
        }
    }

    // <summary>
    /// Set the material alpha - allows to defined the displayment of the progress bar
    /// Usually this happens if you hover another object
    /// </summary>
    /// <param name="alpha"> alpha number representing the transparency of object in 0-1 interval, where 0 is transparency 1 is fully visible </param>
    public void MaterialAlpha(float alpha) {
        Color material_color = new Color(1, 1, 1, alpha);

        m_SPRenderer.color = material_color;
        m_SPRendererGoldenBar.color = material_color;

    }

    /// <summary>
    /// Callback function when the bar is fully grown
    /// </summary>
    public void OnFinishMove() {
        // Cancels the scale tween before destroying so it does not touch a destroyed object.
        LeanTween.cancel(m_GoldenBar);
        Destroy(gameObject);
    }

    // Stop stuff
    public void OnDestroy() {
        LeanTween.cancel(m_GoldenBar);
    }
}
