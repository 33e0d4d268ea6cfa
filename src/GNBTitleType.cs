public enum GNBTitleType
{
	None,
	/// <summary>
	/// With nothing stacked, pressing back should close the app.
	/// </summary>
	RootTitle,	// 하위 레이어가 쌓이지 않았다. 여기서 뒤로가기 버튼 누르면 어플 종료해야 한다.
	/// <summary>
	/// With layers stacked, back makes the manager pop one.
	/// </summary>
	SubTitle,	// 하위 레이어가 쌓여 있다. 여기서 뒤로가기 버튼 누르면 매니저가 pop 호출한다.
}
