/*
 * Shows one shop package row with its image and price, and passes its view and buy button clicks
 * to listeners. SetCrystalPackageItem fills the row and starts an image download. The texture that
 * arrives is kept only if the row still exists and still shows the same package, and the row
 * destroys the texture it holds when it is destroyed.
 */
using UnityEngine;

public class UIShopPackageItem : MonoBehaviour
{
    public System.Action<UIShopPackageItem> onClickView;
    public System.Action<UIShopPackageItem> onClickBuy;

    UITexture ui_image;
    UILabel ui_price;
	UILabel ui_crystal;

    /// <summary>
    /// Texture this row downloaded and owns. It is destroyed when replaced or when the row is
    /// destroyed, so a row holds at most one.
    /// </summary>
    Texture unload_texture;

	[SerializeField]
    ApiCrystalPackageItem crystal_package_item;

    public ApiCrystalPackageItem CrystalPackageItem
    {
        get
        {
            return crystal_package_item;
        }
    }

    // Use this for initialization
    void Awake()
    {
        var t = transform;
        this.ui_image = t.FindChild("ui_image").GetComponent<UITexture>();
        this.ui_price = t.FindChild("ui_price").GetComponent<UILabel>();
		this.ui_crystal = t.FindChild("ui_crystal").GetComponent<UILabel>();

        var btn_view = t.FindChild("btn_view").gameObject;
        FGEventListener.Get(btn_view).onClick = OnClickView;

        var btn_buy = t.FindChild("btn_buy").gameObject;
        FGEventListener.Get(btn_buy).onClick = OnClickBuy;
    }

    void OnDestroy()
    {
        if (unload_texture != null)
        {
            GameObject.Destroy(unload_texture);
        }
    }

    /// <summary>
    /// Clears all widgets before filling them, so a null package leaves a blank row.
    /// </summary>
    public void SetCrystalPackageItem(ApiCrystalPackageItem package_item)
    {
        this.crystal_package_item = package_item;
        this.ui_price.text = null;
		this.ui_crystal.text = null;
		this.ui_image.mainTexture = null;

        if (crystal_package_item == null)
            return;
        
        if (string.IsNullOrEmpty(crystal_package_item.image) == false)
        {
            // Captured so the download callback can tell whether a later call replaced the package
            // while the image was loading.
            var requested_item = crystal_package_item;
            AppManager.Instance.LoadFromCacheOrDownload(crystal_package_item.image, _www => 
            	{
					if (string.IsNullOrEmpty(_www.error) == true)
	                {
	                    var texture = _www.texture;
	                    // Unity's overloaded == makes this null once the row is destroyed. In that
	                    // case, or when the package has changed, the texture is destroyed instead
	                    // of shown.
	                    if (this == null || crystal_package_item != requested_item)
	                    {
	                        GameObject.Destroy(texture);
	                    }
	                    else
	                    {
	                        if (unload_texture != null)
	                            GameObject.Destroy(unload_texture);
	                        unload_texture = texture;
	                        ui_image.mainTexture = unload_texture;
	                    }
	                }
	                // The download object is disposed whether or not it succeeded.
	                _www.Dispose();
	                _www = null;
            });
        }
        // Crystal packages show the raw price string in the crystal label. Other types show a
        // currency price built from the shop_price text.
        if (crystal_package_item.ptype == ApiCrystalPackageItem.PackageType.Crystal)
        {
            ui_price.gameObject.SetActive(false);
            ui_crystal.gameObject.SetActive(true);
			ui_crystal.text = crystal_package_item.price;
        }
        else
        {
            ui_price.gameObject.SetActive(true);
            ui_crystal.gameObject.SetActive(false);
			// A price without a dot is parsed as an integer and gets thousand separators, so
			// "12000" becomes 12,000. A price with a dot is passed as a string, on which N0 has no
			// effect, so it is shown unchanged.
			if (crystal_package_item.price.IndexOf(".") == -1)
			{
				ui_price.text = string.Format (DataManager.Instance.GetGameText("shop_price"), (string.Format("[c][FFFFFF]{0:N0}[-][/c]", int.Parse(crystal_package_item.price))));
			}
			else
			{
				ui_price.text = string.Format (DataManager.Instance.GetGameText("shop_price"), (string.Format("[c][FFFFFF]{0:N0}[-][/c]", crystal_package_item.price)));
			}
        }

    }

    void OnClickView()
    {
        if (onClickView != null)
        {
            onClickView(this);
        }
    }

    void OnClickBuy()
    {
        if (onClickBuy != null)
        {
            onClickBuy (this);
        }
    }
}
