/*
 * Handles a restore button that, only on macOS and iOS players with a reachable network, asks
 * every IAPButton under itemParent to restore its product.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class RestoreButton : MonoBehaviour
{

    public GameObject itemParent;

    public RestoreButton()
    {
    }

    public void Start()
    {
    }

    // リストアボタンが押下されたら
    public void RestoreButtonClicked()
    {
        bool isApple = UnityEngine.Application.platform == RuntimePlatform.OSXPlayer || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer;

        if (false == isApple)
        {
            return;
        }

        // ネットが繋がっていなかったら
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        // Each direct child of itemParent must carry an IAPButton component, because
        // RestoreProduct is called on every child's result without a null check.
        for (int i = 0; i < itemParent.transform.childCount; ++i)
        {
            IAPButton iapButton = GameObjectEx.GetChild(itemParent,i).GetComponent<IAPButton>();
            iapButton.RestoreProduct();
        }
    }
}
