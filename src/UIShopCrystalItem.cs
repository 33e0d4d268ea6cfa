/*
 * Drives one row of the crystal shop list. Awake finds the labels, hides the bonus and limited
 * markers, and wires the buy button. SetCrystalItem fills the row from an ApiCrystalItem. A tap
 * hands the row itself to onClick, which the shop sets to start its purchase flow.
 */
using UnityEngine;
using System.Text;

public class UIShopCrystalItem : MonoBehaviour
{
    /// 보석 은행
	private UILabel ui_crystal_count;       // 보석 갯수
	private UILabel ui_price;               // 소비 금액
	private UILabel ui_event_count;         // 추가 보석(특정 결제 보너스)
	private UISprite ui_event_limit;        // 한정 상품

    public System.Action<UIShopCrystalItem> onClick;

    /// <summary>
    /// Read by the shop through CrystalItem during purchase; stays null until SetCrystalItem is
    /// called.
    /// </summary>
    private ApiCrystalItem crystalItem;
    public ApiCrystalItem CrystalItem
    {
        get { return crystalItem; }
    }

	void Awake()
	{
		Transform ui_main = transform;
		ui_crystal_count = ui_main.FindChild("ui_crystal_count").GetComponent<UILabel>();
		ui_price = ui_main.FindChild("ui_price").GetComponent<UILabel>();
		ui_event_count = ui_main.FindChild("ui_event_count").GetComponent<UILabel>();
		ui_event_limit = ui_main.FindChild("ui_event_limit").GetComponent<UISprite>();

		GameObject obj_button = ui_main.FindChild("btn_buy").gameObject;
		FGEventListener.Get(obj_button).onClick = OnClickBtnBuy;

		// Hidden by default; SetCrystalItem shows them only for limited sales or a special bonus.
		ui_event_count.gameObject.SetActive(false);
		ui_event_limit.gameObject.SetActive(false);
	}

	void OnClickBtnBuy()
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}

	/// <summary>
	/// A null item is stored and the labels keep their previous state.
	/// </summary>
	public void SetCrystalItem(ApiCrystalItem crystal_item)
	{
        this.crystalItem = crystal_item;
        if (crystalItem == null)
        {
            return;
        }

		//일일 구매제한 수량 있는 긴급 판매
		ui_event_limit.gameObject.SetActive(crystalItem.event_type == ApiCrystalItem.CrystalType.Limit);

        //가격 표시
        if (crystal_item.price.ToString().IndexOf(".") == -1)
        {
            // Reached when the price text has no dot: "5000" is parsed to 5000 for the shop_price
            // format, while a price such as "4.99" goes to the else branch and is inserted as
            // text.
            ui_price.text = string.Format(Singleton<DataManager>.Instance.GetGameText("shop_price"), int.Parse(crystalItem.price));
        }
        else
        {
            ui_price.text = string.Format(Singleton<DataManager>.Instance.GetGameText("shop_price"), crystal_item.price.ToString());
        }

        // A bonus is appended after the quantity inside blue color tags; volume 100 with bonus 10
        // shows the quantity text followed by (+10).
        if (crystalItem.bonus > 0) {
			StringBuilder sb = new StringBuilder();
			sb.Append( string.Format( Singleton<DataManager>.Instance.GetGameText( "shop_quantity" ), crystalItem.volume ) );
			sb.Append( string.Format( "[c][0A99FF](+{0})[-][/c]", crystalItem.bonus ) );
			ui_crystal_count.text = sb.ToString();
		} else {
			ui_crystal_count.text = string.Format( Singleton<DataManager>.Instance.GetGameText( "shop_quantity" ), crystalItem.volume );
		}

		//혜택이 존재
		if (crystalItem.special_bonus > 0)
		{
			// Special bonus line reads "+ ", then the bonus label, then the special_bonus amount
			// in the quantity format.
			ui_event_count.gameObject.SetActive(true);
			StringBuilder sb = new StringBuilder();
			sb.Append("+ ");
			sb.Append(Singleton<DataManager>.Instance.GetGameText("shop_crystal_bonus"));
			sb.Append(string.Format(Singleton<DataManager>.Instance.GetGameText("shop_quantity"), crystalItem.special_bonus));

			ui_event_count.text = sb.ToString();
		}
		else
		{
			ui_event_count.gameObject.SetActive(false);
		}
	}
}
