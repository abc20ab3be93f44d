/*
 * A yes/no dialog whose child objects named "confirmYes", "confirmNo" and "confirmText" are found
 * in Start, with the button labels taken from LangManager. A caller fills in the message and click
 * handlers with setConfirmMenu and then calls show. The No button always ends by calling hide,
 * whether or not a handler was given. showComponents switches renderers, polygon colliders and
 * labels together and records the result in Visible. Start must run before setConfirmMenu, because
 * setConfirmMenu uses the fields that Start fills.
 */
using UnityEngine;
using TMPro;

public class ConfirmMenu : MonoBehaviour {
  TextMeshPro m_ConfirmText;

  GuiBehavior m_YesBehavior;
  GuiBehavior m_NoBehavior;
	
  bool m_Visible = false;
  public bool Visible { get { return m_Visible; }}

	void Start () {
    LangManager lm = Singleton<LangManager>.Instance;

    foreach( Transform t in this.gameObject.transform ){
      switch( t.name ){
      case "confirmYes":
        t.GetComponentInChildren<TextMeshPro>().text = lm.GetText( "confirmYes" );
        m_YesBehavior = t.GetComponentInChildren<GuiBehavior>();
        break;
      case "confirmNo":
        t.GetComponentInChildren<TextMeshPro>().text = lm.GetText( "confirmNo" );
        m_NoBehavior = t.GetComponentInChildren<GuiBehavior>();
        break;
      case "confirmText":
        m_ConfirmText = t.GetComponentInChildren<TextMeshPro>();
        break;
      default:
        break;
      }
    }

    // The two buttons trade places in the scene layout.
    Utils.SwapPosition( m_YesBehavior.transform, m_NoBehavior.transform );

    // The dialog starts hidden until show is called.
    showComponents( false ); 
  }

  public void show(){
    showComponents( true );

    Singleton<AudioManager>.Instance.PlayFX( "gui_dialog_open", transform, 1.0f );
  }

  public void hide(){
    showComponents( false );

    Singleton<AudioManager>.Instance.PlayFX( "gui_dialog_close", transform, 1.0f );
  }

  /// <summary>
  /// Closing this way runs the full No handler, so a caller's noAction still fires along with hide.
  /// </summary>
  public void hideWithAction(){
    if( m_NoBehavior != null )
      m_NoBehavior.OnMouseClick( m_NoBehavior );
  }

  public void setConfirmMenu( string text, GuiBehavior.MouseDelegate yesAction, GuiBehavior.MouseDelegate noAction ){
    m_ConfirmText.text  = text;

    // Assigning replaces any Yes handler from an earlier call instead of stacking on it.
    m_YesBehavior.OnMouseClick = yesAction;

    if( noAction != null ){
      m_NoBehavior.OnMouseClick = noAction;
      // The hide is added after noAction, so the caller's handler runs first and the dialog closes
      // afterwards.
      m_NoBehavior.OnMouseClick += delegate{
        hide();
      };
    }
    else {
      m_NoBehavior.OnMouseClick = delegate{
        hide();
      };
    }
  }

  void showComponents( bool isTrue ){
    Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
    foreach( Renderer r in renderers )
      r.enabled = isTrue;

    PolygonCollider2D[] pc2ds = gameObject.GetComponentsInChildren<PolygonCollider2D>();

    TextMeshPro[] labels = transform.GetComponentsInChildren<TextMeshPro>();
    foreach( TextMeshPro tmp in labels ){
      if( isTrue ) Utils.Show( tmp );
      else         Utils.Hide( tmp );
    }

    foreach( PolygonCollider2D pc2d in pc2ds )
      pc2d.enabled = isTrue;

    m_Visible = isTrue;
  }
}
