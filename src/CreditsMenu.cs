/*
 * A credits screen that groups localized credit entries by page number in Awake and then plays the
 * pages one after another. Each change of page first fades and slides out the current labels
 * (HidePageInternal) and then brings in the next ones (ShowPageInternal). The flags m_IsHidingPage
 * and m_IsShowingPage turn away new requests while a transition runs. m_NextPage holds the page to
 * show next, and -1 means close. Update moves on after CREDITS_PAGE_TIME seconds or closes the
 * screen on Escape. Label objects are created as needed and reused.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class CreditsMenu : MonoBehaviour {
  const float CREDITS_BLEND_TIME = 0.2f;
  const float CREDITS_SLIDE_OFFSET = 100f;
  const float CREDITS_PAGE_TIME = 7f;

  bool m_IsHidingPage = false;
  bool m_IsShowingPage = false;

  public UnityEngine.Object m_CreditsTextPrefab;
  public MainMenu MainMenu;

  bool m_Visible;
  public bool Visible {
    get { 
      return m_Visible;
    }
    set {
      m_Visible = value;
      ShowComponents( m_Visible );
    }
  }

  Dictionary<int, List<LangManager.CreditsText>> m_Data = new Dictionary<int, List<LangManager.CreditsText>>();

  int m_CurrentPage = -1;
  int m_NextPage = -1;

  float m_NextPageTime;

  List<GameObject> m_Labels = new List<GameObject>();

  void Awake(){
    LangManager lm = Singleton<LangManager>.Instance;

    // Entries are read as keys "creditsText1" to "creditsTextN". A missing or unreadable count
    // gives 0, which means no pages.
    int creditsCount = Utils.ToInt( lm.GetText("creditsTextCount"), 0 );
    for( int i = 1; i <= creditsCount; ++i ){
      LangManager.CreditsText ct = lm.GetCredits( "creditsText" + i );
      if( ct != null ){
        // Entries that share a page number are kept in the order of their keys.
        if( !m_Data.ContainsKey( ct.Page ) ){
          m_Data[ ct.Page ] = new List<LangManager.CreditsText>();
        }

        m_Data[ ct.Page ].Add( ct );
      }
    }

    Transform btnBack = transform.FindChild("btnBack");
    btnBack.GetComponentInChildren<TextMeshPro>().text = Singleton<LangManager>.Instance.GetText("creditsCloseButton");
    btnBack.GetComponent<GuiBehavior>().OnMouseClick = delegate {
      Hide ();
    };

    Visible = false;
  }
  void Update(){
    if( !Visible )
      return;

    // A time of 0 or less turns off the automatic advance. ShowPageInternal sets it each time a
    // page appears.
    if( m_NextPageTime > 0.0f && m_NextPageTime <= Time.timeSinceLevelLoad )
      ShowNextPage();

    if( Input.GetKeyUp(KeyCode.Escape) )
      Hide();
  }

  void UpdateSize(){
    // The background is scaled to cover the camera view with a margin. For example,
    // orthographicSize 5 and aspect 1.6 give a height of 10, a width of 16 and a scale of (36,
    // 30).
    float sz = Camera.main.orthographicSize * 2f;
    float width = sz * Camera.main.aspect;

    float extra = 20.0f;
    transform.FindChild( "background" ).localScale = new Vector3( width + extra, sz + extra );

    Transform exitBtn = transform.FindChild("btnBack");
    float y = exitBtn.GetComponent<SpriteRenderer>().sprite.bounds.size.y;

    exitBtn.position = new Vector3(0, y*0.75f - Camera.main.orthographicSize, 0 );
  }

  void ShowComponents( bool show ){
    Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
    foreach( Renderer r in renderers )
      r.enabled = show;

    Collider2D[] colliders = gameObject.GetComponentsInChildren<Collider2D>();
    foreach( Collider2D c in colliders )
      c.enabled = show;
  }

  public void Show(){
    UpdateSize();

    Visible = true;
    ShowPage( 1 );

    Singleton<AudioManager>.Instance.ClearAmbient(1.0f);
    Singleton<AudioManager>.Instance.SetMusic( "mm_music", 1.0f, 1.0f );
    Singleton<AudioManager>.Instance.PlayFX( "gui_dialog_open", transform, 1.0f );
  }

  public void Hide(){
    // Passing -1 as the next page makes the hide sequence end in HideInternal, which closes the
    // screen.
    if( !m_IsHidingPage && !m_IsShowingPage )
      HidePage( -1 );
  }

  void HideInternal(){
    if( MainMenu != null )
      MainMenu.OnCreditsClosed();

    m_CurrentPage = -1;
    Visible = false;

    Singleton<AudioManager>.Instance.SetMusic( "mm_music", 1.0f, 1.0f );

    Singleton<AudioManager>.Instance.SetAmbient( "mm_ambient", 2.0f );

    Singleton<AudioManager>.Instance.PlayFX( "gui_dialog_open", transform, 1.0f );
  }

  public void ShowPage( int page ){
    if( Visible && !m_IsHidingPage && !m_IsShowingPage )
      HidePage( page );
  }

  IEnumerator ShowPageInternal( int page ){
    if( !Visible )
      yield break;

    m_IsShowingPage = true;

    // A page with no entries still runs the transition but places no labels.
    List<LangManager.CreditsText> texts = new List<LangManager.CreditsText>();
    if( m_Data.ContainsKey( page ) ){
      texts = m_Data[ page ];
    }

    // The pool only grows. Labels past texts.Count are left as the previous hide left them.
    while( m_Labels.Count < texts.Count ){
      GameObject go = Instantiate( m_CreditsTextPrefab ) as GameObject;
      LocalizeFont( go.GetComponent<TextMeshPro>() );
      go.transform.parent = transform;
      m_Labels.Add( go );
    }

    float start = Camera.main.orthographicSize;

    bool first = true;
    float lineHeight = 0f;

    for( int i = 0; i < m_Labels.Count; ++i ){
      if( i < texts.Count ){

        LangManager.CreditsText ct = texts[i];
        TextMeshPro tmp = m_Labels[i].GetComponent<TextMeshPro>();
        tmp.text = ct.Text;
        tmp.ForceMeshUpdate();

        if( ct.Header )
          Utils.SetBold( tmp, true );
        else
          Utils.SetBold( tmp, false );
        
        if( Singleton<LangManager>.Instance.IsJapanese || Singleton<LangManager>.Instance.IsKorean ){
          if( ct.HasPolishOrEnglishChars ){
            SetDefaultFont( tmp );
          }
          else {
            LocalizeFont( tmp );
          }
        }

        GameObject go = m_Labels[i];
        // The line height is measured once from the first label, with 1.4 spacing.
        if( lineHeight == 0f )
          lineHeight = go.GetComponent<MeshRenderer>().bounds.size.y * 1.4f;

        // The first line sits 1.5 line heights below the top edge of the view.
        if( first ){
          start -= lineHeight*1.5f;
          first = false;
        }

        if( ct.SpaceBefore )
          start -= lineHeight;

        go.transform.position = new Vector3( 0, start, 0 );
        start -= lineHeight;
      }
    }

    Transform exitBtn = transform.FindChild("btnBack");
    float y = exitBtn.GetComponent<SpriteRenderer>().sprite.bounds.size.y;

    exitBtn.position = new Vector3(0, y*0.55f - Camera.main.orthographicSize, 0 );
    float top = exitBtn.position.y + y * 0.5f;

    // Any gap left between the last line and the top of the button is halved and used to shift the
    // labels down. For example, start -1 and top -3 give a gap of 2, so every label moves down by
    // 1.
    if( start > top ){
      float diff = start - top;
      diff *= 0.5f;
      foreach( GameObject go in m_Labels ){
        go.transform.position -= new Vector3( 0, diff, 0 );
      }
    }

    float offset = CREDITS_SLIDE_OFFSET;
    for( int i = 0; i < m_Labels.Count; ++i ){
      if( i < texts.Count ){

        GameObject go = m_Labels[i];
        Utils.SetVisible( go, true );
        Utils.LeanFadeTo( go, 1.0f, CREDITS_BLEND_TIME, true, true, LeanTweenType.linear );

        // The slide direction flips at each spaced group, so the groups come in from alternating
        // sides.
        if( texts[i].SpaceBefore )
          offset = -offset;

        Utils.LeanMoveFrom( go, go.transform.position + new Vector3( offset, 0, 0 ), CREDITS_BLEND_TIME );
      }
    }

    m_CurrentPage = page;

    // The countdown to the next page starts when the fade-in begins, not when it ends.
    m_NextPageTime = Time.timeSinceLevelLoad + CREDITS_PAGE_TIME;
    yield return new WaitForSeconds( CREDITS_BLEND_TIME );

    m_IsShowingPage = false;
  }
  void HidePage( int nextPage ){
    if( !m_IsHidingPage && !m_IsShowingPage ){
      m_NextPage = nextPage;

      StartCoroutine( HidePageInternal() );
    }
  }

  IEnumerator HidePageInternal(){
    m_IsHidingPage = true;

    // When m_CurrentPage is -1, nothing is on screen, so the fade-out is skipped. This is how Show
    // reaches page 1 directly.
    if( m_CurrentPage >= 0 ){
      List<LangManager.CreditsText> texts = new List<LangManager.CreditsText>();
      if( m_Data.ContainsKey( m_CurrentPage ) )
        texts = m_Data[ m_CurrentPage ];

      float offset = CREDITS_SLIDE_OFFSET;

      for( int i = 0; i < m_Labels.Count; ++i ){
        if( i < texts.Count ){

          GameObject go = m_Labels[i];
          Utils.LeanFadeTo( go, 0.0f, CREDITS_BLEND_TIME, true, true, LeanTweenType.linear );
          if( texts[i].SpaceBefore )
            offset = -offset;

          LeanTween.move( go, go.transform.position + new Vector3(offset,0,0), CREDITS_BLEND_TIME );
        }
      }

      yield return new WaitForSeconds( CREDITS_BLEND_TIME );
    }

    if( m_NextPage >= 0 )
      StartCoroutine( ShowPageInternal( m_NextPage ) );
    else
      HideInternal();

    // StartCoroutine runs ShowPageInternal up to its first yield, which has already set
    // m_IsShowingPage, so no request can get in between the two flags.
    m_IsHidingPage = false;
  }

  public void ShowNextPage(){
    // The key set must not be empty, because Max throws on an empty sequence.
    int maxPage = Enumerable.Max( m_Data.Keys );
    int nextPage = m_CurrentPage + 1;
    // Missing page numbers are skipped. For pages {1,2,5} and current page 2, the loop checks 3
    // and 4 and stops at 5. From page 5 the next value is 6, which is above the maximum, so the
    // screen hides.
    while( nextPage < maxPage && !m_Data.ContainsKey( nextPage ) )
      ++nextPage;

    if( nextPage <= maxPage )
      ShowPage( nextPage );
    else
      Hide();
  }

  /// <summary>
  /// The local font is applied to new labels and, for Japanese or Korean, to entries without Polish
  /// or English characters.
  /// </summary>
  void LocalizeFont( TextMeshPro txtMsh ){
    txtMsh.font = Singleton<LangManager>.Instance.LocalTMProFont;
    txtMsh.fontSharedMaterial = Singleton<LangManager>.Instance.LocalTMProFont.material;
  }
  void SetDefaultFont( TextMeshPro txtMsh ){
    txtMsh.font = Singleton<LangManager>.Instance.DefaultTMProFont;
    txtMsh.fontSharedMaterial = Singleton<LangManager>.Instance.DefaultTMProFont.material;
  }
}
