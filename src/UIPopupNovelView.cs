/*
 * Shows a novel as a popup book where the reader swipes or drags a slider to turn pages.
 * SetNovelTeam stores the novel and the on-screen rectangle it was opened from, then builds the
 * page list: a cover, text pages cut to fit the page label, and images inserted at their given
 * page numbers. Two UINovelBookPage objects take turns as the front and back page, and
 * SetBookPageControl animates between them while is_tweening blocks other input. Open and close
 * tweens grow the front page from, and shrink it back to, the stored rectangle. The page reached
 * after each turn is saved through DataManager and restored in OnOpenComplete.
 */
using UnityEngine;
using Holoville.HOTween;
using System;
using System.Text;
using System.Collections.Generic;


public class UIPopupNovelView : UIPopupBase
{
	/// <summary>
	/// Serializable so that pageDataList shows in the inspector; value is the page's text for Text
	/// pages and a resource name for Cover and Image pages.
	/// </summary>
	[Serializable]
	public struct PageData
	{
		public PageType type;
		public string value;

		public PageData( PageType type, string value )
		{
			this.type = type;
			this.value = value;
		}
	}

	public enum PageType
	{
		Text,
		Cover,
		Image
	}
	Transform transTop;
	Transform transContents;

	UISprite btn_close;
	GameObject ui_page_bar;
	UILabel ui_page_num;
	UISlider ui_page_slider;

	ExportNovelPerson novelPerson;
	Vector3 world_position;
	Vector2 widget_size;
	[SerializeField]
	List<PageData> pageDataList;

	bool is_tweening = false;

	UINovelBookPage bookpage_front;
	UINovelBookPage bookpage_back;

	/// <summary>
	/// Starts at -1 so the first SetBookPageControl(0, true) from ApplyData differs from the
	/// current page and is not skipped as a no-op.
	/// </summary>
	int current_page = -1;

	/// <summary>
	/// Every assignment also moves the slider and rewrites the page label, so the bar follows pages
	/// turned by swipes too.
	/// </summary>
	int currentPage
	{
		get { return current_page; }
		set
		{
			current_page = value;
			ui_page_slider.value = (float)current_page / max_page;
			SetPageBarNumber( current_page );
		}
	}

	/// <summary>
	/// Index of the last page, one less than the page count; the slider maps 0..1 onto 0..max_page.
	/// </summary>
	int max_page = 0;

	bool is_show_menu = true;

	/// <summary>
	/// Showing the menu slides the close button and page bar in and fades the page titles out;
	/// hiding the menu does the reverse, moving both controls about 100 units further out.
	/// </summary>
	public bool IsShowMenu
	{
		get { return is_show_menu; }
		set
		{
			is_show_menu = value;

			if( is_show_menu )
			{
				TweenPosition.Begin( ( btn_close ).gameObject, 0.1f, new Vector3( -270, 494, 0 ) );
				TweenPosition.Begin( ui_page_bar, 0.1f, new Vector3( 0, -540, 0 ) );
				bookpage_back.ShowTitleSmooth( false );
				bookpage_front.ShowTitleSmooth( false );
			}
			else
			{
				TweenPosition.Begin( ( btn_close ).gameObject, 0.1f, new Vector3( -270, 600, 0 ) );
				TweenPosition.Begin( ui_page_bar, 0.1f, new Vector3( 0, -640, 0 ) );
				bookpage_back.ShowTitleSmooth( true );
				bookpage_front.ShowTitleSmooth( true );
			}
		}
	}

	DataManager dataManager;

	/// <summary>
	/// The back page is a clone of the front page under the same parent, and raising the front
	/// panel's depth by one keeps it drawn above the back; SwapBookPage later keeps that depth with
	/// the role, not the object.
	/// </summary>
	protected override void OnAwake()
	{
		dataManager = Singleton<DataManager>.Instance;

		var trans = base.transform;

		transTop = trans.FindChild( "ui_top" );

		btn_close = transTop.FindChild( "btn_close" ).GetComponent<UISprite>();
		FGEventListener.Get( btn_close.gameObject ).onClick = OnClickClose;

		ui_page_bar = transTop.FindChild( "ui_page_bar" ).gameObject;
		ui_page_num = transTop.FindChild( "ui_page_bar/ui_page_num" ).GetComponent<UILabel>();
		ui_page_slider = transTop.FindChild( "ui_page_bar/ui_slider" ).GetComponent<UISlider>();
		EventDelegate.Set( ui_page_slider.onChange, OnPageBarChange );
		ui_page_slider.onDragFinished = OnPageBarDragFinished;

		var ui_drag_box = trans.FindChild( "ui_drag_box" ).gameObject;
		FGEventListener.Get( ui_drag_box ).onClick = OnClickDragBox;
		FGEventListener.Get( ui_drag_box ).onPress = OnPressDragBox;
		FGEventListener.Get( ui_drag_box ).onDrag = OnDragDragBox;

		transContents = trans.FindChild( "ui_contents" );

		var uiBookPage = trans.FindChild( "ui_contents/ui_bookpage" );
		bookpage_front = uiBookPage.gameObject.AddComponent<UINovelBookPage>();
		bookpage_back = NGUITools.AddChild( bookpage_front.transform.parent.gameObject, bookpage_front.gameObject ).GetComponent<UINovelBookPage>();

		bookpage_front.cache_panel.depth++;
	}

	protected override void OnStart()
	{
		IsShowMenu = false;
		Singleton<NativeManager>.Instance.TuneSendEvent( "read Novel" );
	}

	public void SetNovelTeam( ExportNovelPerson novel_person, Vector3 world_pos, Vector2 world_size )
	{
		novelPerson = novel_person;
		world_position = world_pos;
		widget_size = world_size;

		ApplyData();
	}

	/// <summary>
	/// The front page's text label doubles as the measuring label for pagination, so both book
	/// pages must share its size and font.
	/// </summary>
	void ApplyData()
	{
		if( novelPerson == null )
		{
			return;
		}

		// Pagination and ApplyData both need bookpage_front, so this must run after OnAwake.
		pageDataList = GetTextPageList( bookpage_front.ui_text );

		max_page = pageDataList.Count - 1;

		bookpage_back.SetTitleName( novelPerson.Title );
		bookpage_front.SetTitleName( novelPerson.Title );

		ui_page_slider.numberOfSteps = max_page + 1;
		
		SetBookPageControl( 0, true );
	}

	/// <summary>
	/// Builds the page list in three steps: the cover at index 0, then text pages cut by the
	/// label's Wrap, then image pages inserted by their page number.
	/// </summary>
	List<PageData> GetTextPageList( UILabel targetLabel )
	{
		var pageList = new List<PageData>();

		if( novelPerson == null )
		{
			return pageList;
		}

		pageList.Add( new PageData( PageType.Cover, novelPerson.res_cover ) );

		var novelText = ResourceHelper.LoadNovelText( AppManager.LanguageAppendPrefix( novelPerson.res_text ) );

		if( novelText != null )
		{
			var mSubstr = string.Empty;
			var remainText = novelText;

			while( remainText.Length > 0 )
			{
				var mOffset = 0;

				// Wrap returns the text that fits on one page in mSubstr and, in mOffset, where
				// the rest begins; finalLine is true once everything fits.
				var finalLine = targetLabel.Wrap( remainText, out mSubstr, true, out mOffset );
				var sub = 0;
				var inBold = false;
				var inItalic = false;
				var underline = false;
				var strikethrough = false;
				var uppercase = false;

				// Index 0 holds the base color black, so only colors pushed by the page's markup
				// are at index 1 and above.
				var colors = new BetterList<Color>();

				colors.Clear();
				colors.Add( Color.black );

				var index = 0;

				// Runs the page's text through NGUI's markup parser only to learn which style and
				// color tags are still open where the page ends.
				while( index < mSubstr.Length )
				{
					if( !NGUIText.ParseSymbol( mSubstr, ref index, colors, false, ref sub, ref inBold, ref inItalic, ref underline, ref strikethrough, ref uppercase ) )
					{
						++index;
					}
				}

				// Tags still open at the page break are reopened at the front of the remaining
				// text, so formatting carries over; a page ending inside a bold run makes the next
				// page begin with "[b]".
				var sb = new StringBuilder();

				if( inBold ) sb.Append( "[b]" );
				if( inItalic ) sb.Append( "[i]" );
				if( underline ) sb.Append( "[u]" );
				if( strikethrough ) sb.Append( "[s]" );
				if( uppercase ) sb.Append( "[c]" );

				for( int i = 1; i < colors.size; ++i )
				{
					var color = colors[ i ];

					sb.Append( '[' );
					sb.Append( NGUIText.EncodeColor24( color ) );
					sb.Append( ']' );
				}

				pageList.Add( new PageData( PageType.Text, mSubstr ) );

				sb.Append( remainText.Substring( mOffset ) );
				remainText = sb.ToString();

				if( finalLine )
					break;
			}
		}


		if( novelPerson.exNovelPageList != null && novelPerson.exNovelPageList.Count > 0 )
		{
			for( int i = 0; i < novelPerson.exNovelPageList.Count; i++ )
			{
				var exp = novelPerson.exNovelPageList[ i ];

				// Page numbers below 1 become 1 so an image never goes before the cover; numbers
				// at or past the list's end append the image instead.
				var page = exp.page < 1 ? 1 : exp.page;

				if( page < pageList.Count )
				{
					// Each insert shifts later pages up by one, so in list order a later entry
					// with a higher page number counts the images already inserted before it.
					pageList.Insert( page, new PageData( PageType.Image, exp.res_image ) );
				}
				else
				{
					pageList.Add( new PageData( PageType.Image, exp.res_image ) );
				}
			}
		}

		return pageList;
	}

	/// <summary>
	/// Marks the novel as read, records it in history, and jumps without tweening to the saved
	/// page; page 0 needs no jump because ApplyData already shows it.
	/// </summary>
	public override void OnOpenComplete()
	{
		is_tweening = false;

		var page = 0;

		if( novelPerson != null )
		{
			novelPerson.IsNewNovel = false;

			page = dataManager.GetNovelPage( novelPerson.pidx );

			dataManager.AddNovelPersonHistory( novelPerson.pidx );

			if( dataManager.ReadNovelNewLabel( novelPerson.pidx ) )
			{
				dataManager.SaveNovelUserInfo();
			}
		}

		if( page > 0 )
		{
			SetBookPageControl( page, false );
		}
	}

	/// <summary>
	/// The front page starts at the source rectangle's world position with a scale that makes its
	/// image match widget_size, then tweens to full scale while the background fades in.
	/// </summary>
	protected override void OnPopupTweenOpen( Action onFinish )
	{
		is_tweening = true;

		IsShowMenu = false;

		var param = new TweenParms();
		param.Ease( EaseType.Linear );
		param.UpdateType( UpdateType.TimeScaleIndependentUpdate );
		param.Prop( "BGAlpha", 1.0f );
		param.OnComplete(
				() =>
				{
					onFinish();
				}
			);

		HOTween.To( this, 0.2f, param );

		var trans = bookpage_front.transform;

		trans.position = world_position;
		var size = bookpage_front.GetImageSize();
		trans.localScale = new Vector3( widget_size.x / size.x, widget_size.y / size.y );

		param = new TweenParms();
		param.Ease( EaseType.Linear );
		param.UpdateType( UpdateType.TimeScaleIndependentUpdate );
		param.Prop( "localPosition", Vector3.one );
		param.Prop( "localScale", Vector3.one );

		HOTween.To( trans, 0.2f, param );
	}

	/// <summary>
	/// First returns to page 0 with a normal page turn, and only in that turn's completion shrinks
	/// the page back to the source rectangle and fades the background out.
	/// </summary>
	protected override void OnPopupTweenClose( Action onFinish )
	{
		IsShowMenu = false;

		SetBookPageControl( 0, false, () =>
		{
			is_tweening = true;

			var param = new TweenParms();
			param.Ease( EaseType.Linear );
			param.UpdateType( UpdateType.TimeScaleIndependentUpdate );
			param.Prop( "BGAlpha", 0.0f );
			param.OnComplete( () =>
			{
				onFinish.Invoke();
			} );

			HOTween.To( this, 0.2f, param );

			var trans = bookpage_front.transform;

			var size = bookpage_front.GetImageSize();

			param = new TweenParms();
			param.Ease( EaseType.Linear );
			param.UpdateType( UpdateType.TimeScaleIndependentUpdate );
			param.Prop( "position", world_position );
			param.Prop( "localScale", new Vector3( widget_size.x / size.x, widget_size.y / size.y ) );

			HOTween.To( trans, 0.2f, param );
		} );
	}

	void SetPageBarNumber( int page )
	{
		ui_page_num.text = string.Format( "{0} [737373FF]/ {1}[-]", page, max_page );
	}

	/// <summary>
	/// Only previews the page number while the slider moves; the page turns in
	/// OnPageBarDragFinished. With max_page 10 a value of 0.55 gives page 5, since the cast
	/// truncates.
	/// </summary>
	void OnPageBarChange()
	{
		var changed_page = (int)( ui_page_slider.value * max_page );

		SetPageBarNumber( changed_page );
	}

	void OnPageBarDragFinished()
	{
		var changed_page = (int)( ui_page_slider.value * max_page );

		SetBookPageControl( changed_page, false, () =>
		{
			SaveNovelViewPage();
		} );
	}

	void OnClickClose()
	{
		if( is_tweening )
		{
			return;
		}
		
		Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH );

		OnPopupCancel();
	}
	
	void OnClickDragBox()
	{
		if( is_tweening )
		{
			return;
		}

		Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH );

		IsShowMenu = !IsShowMenu;
	}

	bool is_pressbox;

	void OnPressDragBox( bool pressed )
	{
		is_pressbox = pressed;
	}

	/// <summary>
	/// A press must move more than 20 pixels (squared length over 400) before it counts as a swipe;
	/// clearing is_pressbox makes one gesture turn at most one page.
	/// </summary>
	void OnDragDragBox( Vector2 delta )
	{
		if( is_pressbox )
		{
			var totalDelta = UICamera.currentTouch.totalDelta;
			var d = totalDelta.sqrMagnitude;

			if( d > 20 * 20 ) // allowed Screen dragging value!!
			{
				is_pressbox = false;

				// The larger axis decides: dragging right or down goes back, dragging left or up
				// goes forward.
				if( Mathf.Abs( totalDelta.x ) > Mathf.Abs( totalDelta.y ) )
				{
					if( totalDelta.x > 0 )
					{
						PrevBookPage();
					}
					else
					{
						NextBookPage();
					}
				}
				else
				{
					if( totalDelta.y > 0 )
					{
						NextBookPage();
					}
					else
					{
						PrevBookPage();
					}
				}
			}
		}
	}

	/// <summary>
	/// Swaps which object is front and back while leaving depth and sortingOrder with the role, so
	/// whichever page is front always draws on top.
	/// </summary>
	void SwapBookPage()
	{
		var swap_book_page = bookpage_front;

		var depth = bookpage_front.cache_panel.depth;
		var backdepth = bookpage_back.cache_panel.depth;

		var sortingOrder = bookpage_front.cache_panel.sortingOrder;
		var backSortingOrder = bookpage_back.cache_panel.sortingOrder;

		bookpage_front = bookpage_back;
		bookpage_back = swap_book_page;

		bookpage_front.cache_panel.depth = depth;
		bookpage_front.cache_panel.sortingOrder = sortingOrder;

		bookpage_back.cache_panel.depth = backdepth;
		bookpage_back.cache_panel.sortingOrder = backSortingOrder;
	}

	void SaveNovelViewPage()
	{
		if( novelPerson != null && dataManager.SetNovelPage( novelPerson.pidx, currentPage ) )
		{
			dataManager.SaveNovelUserInfo();
		}
	}

	void PrevBookPage()
	{
		var changePage = currentPage - 1;

		SetBookPageControl( changePage, false, () =>
		{
			SaveNovelViewPage();
		} );
	}

	void NextBookPage()
	{
		var changePage = currentPage + 1;

		SetBookPageControl( changePage, false, () =>
		{
			SaveNovelViewPage();
		} );
	}

	/// <summary>
	/// Clamps the target to 0..max_page. A target equal to the current page or no novel finishes at
	/// once and still runs onComplete. is_force shows the page on the front without animation.
	/// Otherwise a turn already running drops the request without calling onComplete.
	/// </summary>
	void SetBookPageControl( int change_page, bool is_force, Action onComplete = null )
	{
		if( change_page < 0 )
		{
			change_page = 0;
		}
		else if( change_page > max_page )
		{
			change_page = max_page;
		}

		if( novelPerson == null || currentPage == change_page )
		{
			if( onComplete != null )
			{
				onComplete();
			}

			return;
		}

		if( is_force )
		{
			currentPage = change_page;

			SetNovelBookPage( bookpage_front, change_page );
			bookpage_back.gameObject.SetActive( true );
			bookpage_back.gameObject.SetActive( false );

			if( onComplete != null )
			{
				onComplete();
			}

			return;
		}

		// From here the back page receives the new content before any movement starts.
		if( is_tweening )
		{
			return;
		}

		var param = new TweenParms();

		var back_trans = bookpage_back.transform;
		var front_trans = bookpage_front.transform;

		bookpage_back.gameObject.SetActive( true );
		SetNovelBookPage( bookpage_back, change_page );

		is_tweening = true;

		// Forward: the new page waits behind at 95% scale and grows to full size while the front
		// page slides 700 units left; the pages are swapped once the slide ends.
		if( currentPage < change_page )
		{
			back_trans.localPosition = Vector3.zero;
			back_trans.localScale = new Vector3( 0.95f, 0.95f );

			var sequence = new Sequence();

			param = new TweenParms();
			param.Ease( EaseType.EaseInQuad );
			param.Prop( "localPosition", new Vector3( -700, 0 ) );

			sequence.Append( HOTween.To( front_trans, 0.3f, param ) );

			param = new TweenParms();
			param.Ease( EaseType.EaseInQuad );
			param.Prop( "localScale", Vector3.one );

			sequence.Insert( 0, HOTween.To( back_trans, 0.3f, param ) );


			sequence.ApplyCallback( CallbackType.OnComplete, () =>
			{
				is_tweening = false;

				bookpage_front.gameObject.SetActive( false );

				SwapBookPage();

				if( onComplete != null )
				{
					onComplete();
				}
			} );

			HOTween.Play( sequence );
		}
		else
		{

			// Backward: the new page is placed 700 units left and swapped to the front before the
			// tween so it draws on top as it slides in over the old page, which shrinks to 95%.
			back_trans.localPosition = new Vector3( -700, 0 );
			back_trans.localScale = Vector3.one;
			front_trans.localScale = Vector3.one;

			SwapBookPage();

			var sequence = new Sequence();

			param = new TweenParms();
			param.Ease( EaseType.EaseOutQuad );
			param.Prop( "localPosition", Vector3.zero );

			sequence.Append( HOTween.To( back_trans, 0.3f, param ) );

			param = new TweenParms();
			param.Ease( EaseType.EaseOutQuad );
			param.Prop( "localScale", new Vector3( 0.95f, 0.95f ) );

			sequence.Insert( 0, HOTween.To( front_trans, 0.3f, param ) );

			sequence.ApplyCallback( CallbackType.OnComplete, () =>
			{
				is_tweening = false;
				bookpage_back.gameObject.SetActive( false );

				if( onComplete != null )
				{
					onComplete();
				}
			} );

			HOTween.Play( sequence );
		}

		// Set as soon as the tween starts, so the slider and label show the target page during the
		// animation.
		currentPage = change_page;
	}

	/// <summary>
	/// Cover resources get the language prefix, while inserted images are loaded by their stored
	/// name; text pages show the title only while the menu is hidden.
	/// </summary>
	void SetNovelBookPage( UINovelBookPage bookpage, int page )
	{
		bookpage.SetPageNumber( page, max_page );

		var pageData = pageDataList[ page ];

		if( pageData.type == PageType.Cover )
		{
			bookpage.SetImageView( AppManager.LanguageAppendPrefix( pageData.value ) );
		}
		else if( pageData.type == PageType.Image )
		{
			bookpage.SetImageView( pageData.value );
		}
		else
		{
			bookpage.SetTextView( pageData.value, !IsShowMenu );
		}
	}

	/// <summary>
	/// One page of the book; ui_text is public because the popup measures pagination with it and
	/// cache_panel because the popup swaps panel depths.
	/// </summary>
	class UINovelBookPage : MonoBehaviour
	{
		/// <summary>
		/// Set by the last SetImageView or SetTextView call and used to keep the title hidden on
		/// image pages.
		/// </summary>
		[SerializeField]
		bool is_image = false;

		UISprite ui_bg;
		UITexture ui_image;
		UILabel ui_title;
		public UILabel ui_text;
		UILabel ui_page;

		public UIPanel cache_panel;

		void Awake()
		{
			var trans = transform;

			cache_panel = trans.GetComponent<UIPanel>();

			ui_bg = trans.FindChild( "ui_bg" ).GetComponent<UISprite>();
			ui_image = trans.FindChild( "ui_image" ).GetComponent<UITexture>();
			ui_title = trans.FindChild( "ui_title" ).GetComponent<UILabel>();
			ui_text = trans.FindChild( "ui_text" ).GetComponent<UILabel>();
			ui_page = trans.FindChild( "ui_page" ).GetComponent<UILabel>();

			// Sends "OnStart" to the text label at once so the label is ready to measure text
			// during pagination.
			ui_text.SendMessage( "OnStart" );
		}

		public bool ShowTitle
		{
			set
			{
				ui_title.gameObject.SetActive( is_image ? false : value );
			}
		}

		public Vector2 GetImageSize()
		{
			return new Vector2( ui_image.width, ui_image.height );
		}

		public void SetTitleName( string name )
		{
			ui_title.text = name;
		}

		public void SetPageNumber( int page, int max )
		{
			ui_page.text = string.Format( "[7E7E7E]{0}[-] [B7B7B7]/ {1}[-]", page, max );
		}

		public void SetImageView( string novel_image )
		{
			is_image = true;

			ui_bg.gameObject.SetActive( false );

			ui_image.mainTexture = ResourceHelper.LoadNovelImage( novel_image );

			ui_image.gameObject.SetActive( true );

			ui_text.enabled = !is_image;

			ui_page.gameObject.SetActive( false );

			ui_title.gameObject.SetActive( false );
		}

		public void SetTextView( string novel_text, bool show_title )
		{
			is_image = false;

			ui_bg.gameObject.SetActive( true );

			ui_image.gameObject.SetActive( false );

			ui_text.text = novel_text;

			ui_text.enabled = !is_image;

			ui_page.gameObject.SetActive( true );

			ui_title.gameObject.SetActive( show_title );
		}

		/// <summary>
		/// Hiding only fades the title to zero alpha without deactivating it; showing activates it
		/// only on text pages.
		/// </summary>
		public void ShowTitleSmooth( bool is_show )
		{
			if( is_show && !is_image )
			{
				ui_title.gameObject.SetActive( true );
			}

			TweenAlpha.Begin( ui_title.gameObject, 0.1f, is_show ? 1 : 0 );
		}
	}
}
