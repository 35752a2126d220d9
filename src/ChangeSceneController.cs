/*
 * Opens the shop by asking NetworkHelper to switch to the HOME scene with a JSON parameter that
 * names the shop UI and a category, then reports one step of the "open_shop" mission.
 */
using System;
using UnityEngine;

public class ChangeSceneController {
    private const string UIName = "UIName";
    private const string ShopCategory = "Category";

    public enum UI {
        Shop,
    }

    public static void OpenShop(Database.ShopCategory shopCategory) {
        // Built by concatenating enum names; for a category named X it gives { "UIName": "Shop",
        // "Category": "X" }, whose keys match the fields of OpenShopParam.
        string paramJsonStr = "{ \"UIName\": \"" + UI.Shop.ToString() + "\", \"Category\": \"" + shopCategory.ToString() + "\" }";
        NetworkHelper.SendGotoSceneWithParams((uint)SceneType.HOME, paramJsonStr);

        NetworkHelper.SendUpdateMissionProgress("open_shop", 1);
    }

    public enum SceneType {
        HOME,
        CHAT,
        NOVEL,
    }

    [Serializable]
    public struct OpenShopParam {
        public string UIName;
        public string Category;
    }
}
