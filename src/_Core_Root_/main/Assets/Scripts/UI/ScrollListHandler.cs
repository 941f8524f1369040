/*
 * Creates a ScrollListContentController on a content Transform and initializes it for one kind of
 * list: unit data, equip items, sellable items, or a unit icon group or equip list manager. Every
 * overload follows the same order. It returns null when a required argument is null, removes any
 * controller already on the content object so that only one is attached, adds a fresh one, and
 * passes it to Init. Init always receives a cell pitch of width + spacing and height + spacing.
 * For example, a width of 100 with a spacing of 10 gives a column pitch of 110.
 */
using System.Collections.Generic;

using UnityEngine;

public static class ScrollListHandler
{
    /// <summary>
    /// Identifies which data the controller lists. The template-based Init overloads receive it.
    /// </summary>
    public enum ListTypes
    {
        UnitData,
        EquipItemData,
        ItemData,
        ManualUnit,
        ManualItem
    }

    /// <summary>
    /// Identifies which icon prefab layout the template-based Init overloads build.
    /// </summary>
    public enum TemplateTypes
    {
        ListUnitIcon,
        UnitIcon,
        EquipListIcon
    }

    /// <summary>
    /// Lists units with selectedUnits marked, and always uses the NORMAL info type for the unit
    /// icons. Selections are reported to onSelection as ulong ids.
    /// </summary>
    public static ScrollListContentController SetupScrollList(List<GlobalData.UnitData> unitList, List<GlobalData.UnitData> selectedUnits,
        GameObject iconPrefab, Transform content, int cols, int width, int height, int spacing, float scale,
        System.Action<ulong> onSelection, System.Action<GlobalData.UnitData, UnitIcon, System.Action> onDetail)
    {
        if (iconPrefab == null) return null;
        if (content == null) return null;

        //既に、ScrollListContollerが追加されていたら、削除する
        if (content.gameObject.GetComponent<ScrollListContentController>() != null)
            content.gameObject.RemoveComponentImmediate<ScrollListContentController>();

        ScrollListContentController listContoroller = content.gameObject.AddComponent<ScrollListContentController>();
        listContoroller.Init(unitList, selectedUnits, iconPrefab, cols, width + spacing, height + spacing, scale, onSelection, onDetail,
            UnitIcon.INFO_TYPE.NORMAL);

        return listContoroller;
    }
    /// <summary>
    /// Lists units through an EquipItemManager, and the caller chooses the unit icon info type.
    /// </summary>
    public static ScrollListContentController SetupScrollList(EquipItemManager equipItemManager, List<GlobalData.UnitData> unitList,
        GameObject itemPrefab, Transform content, int cols, int width, int height, int spacing, float scale,
        System.Action<ulong> onSelection, System.Action<GlobalData.UnitData, UnitIcon, System.Action> onDetail,
        UnitIcon.INFO_TYPE unitIconInfoType)
    {
        if (itemPrefab == null) return null;
        if (content == null) return null;

        //既に、ScrollListContollerが追加されていたら、削除する
        if (content.gameObject.GetComponent<ScrollListContentController>() != null)
            content.gameObject.RemoveComponentImmediate<ScrollListContentController>();

        ScrollListContentController listContoroller = content.gameObject.AddComponent<ScrollListContentController>();
        listContoroller.Init(equipItemManager, unitList, itemPrefab, cols, width + spacing, height + spacing, scale, onSelection, onDetail, unitIconInfoType);
        return listContoroller;
    }

    /// <summary>
    /// Lists equip items. equippedItem defaults to 0 and is passed to Init unchanged.
    /// </summary>
    public static ScrollListContentController SetupScrollList(EquipItemManager equipItemManager, List<GlobalData.EquipItemData> itemList,
        GameObject iconPrefab, Transform content, int cols, int width, int height, int spacing, float scale,
        System.Action<ulong> onSelection, System.Action<GlobalData.EquipItemData, EquipListIcon, System.Action> onDetail, ulong equippedItem = 0)
    {
        if (iconPrefab == null) return null;
        if (content == null) return null;

        //既に、ScrollListContollerが追加されていたら、削除する
        if (content.gameObject.GetComponent<ScrollListContentController>() != null)
            content.gameObject.RemoveComponentImmediate<ScrollListContentController>();

        var listContoroller = content.gameObject.AddComponent<ScrollListContentController>();
        listContoroller.Init(equipItemManager, itemList, iconPrefab, cols, width + spacing, height + spacing, scale, onSelection, onDetail,
            equippedItem);
        return listContoroller;
    }

    /// <summary>
    /// Lists equip items for selling. onDetail may be null, and isElement is passed to Init.
    /// </summary>
    public static ScrollListContentController SetupScrollList(SellItemManager sellItemManager, List<GlobalData.EquipItemData> itemList,
        GameObject iconPrefab, Transform content, int cols, int width, int height, int spacing, float scale,
        System.Action<ulong> onSelection, System.Action<GlobalData.EquipItemData, EquipListIcon, System.Action> onDetail = null, bool isElement = false)
    {
        if (iconPrefab == null) return null;
        if (content == null) return null;

        //既に、ScrollListContollerが追加されていたら、削除する
        if (content.gameObject.GetComponent<ScrollListContentController>() != null)
            content.gameObject.RemoveComponentImmediate<ScrollListContentController>();

        var listContoroller = content.gameObject.AddComponent<ScrollListContentController>();
        listContoroller.Init(sellItemManager, itemList, iconPrefab, cols, width + spacing, height + spacing, scale, onSelection, onDetail, isElement);
        return listContoroller;
    }

    /// <summary>
    /// Lists ItemData for selling. Unlike the equip-item overload, its selection callback takes a
    /// ushort rather than a ulong.
    /// </summary>
    public static ScrollListContentController SetupScrollList(SellItemManager sellItemManager, List<GlobalData.ItemData> itemList,
        GameObject iconPrefab, Transform content, int cols, int width, int height, int spacing, float scale,
        System.Action<ushort> onSelection, System.Action<GlobalData.EquipItemData, EquipListIcon, System.Action> onDetail = null, bool isElement = false)
    {
        if (iconPrefab == null) return null;
        if (content == null) return null;

        //既に、ScrollListContollerが追加されていたら、削除する
        if (content.gameObject.GetComponent<ScrollListContentController>() != null)
            content.gameObject.RemoveComponentImmediate<ScrollListContentController>();

        var listContoroller = content.gameObject.AddComponent<ScrollListContentController>();
        listContoroller.Init(sellItemManager, itemList, iconPrefab, cols, width + spacing, height + spacing, scale, onSelection, onDetail, isElement);
        return listContoroller;
    }

    /// <summary>
    /// The unit icon group must be non-null, and it is assigned to the controller before Init runs.
    /// Init always receives ListUnitIcon and UnitData, a scale of 1, and false for both flags,
    /// whatever templateType was passed.
    /// </summary>
    public static ScrollListContentController SetupScrollList(UnitIconGroup unitIconGroup,
        GameObject itemPrefab, TemplateTypes templateType, Transform content, int cols, int width, int height, int spacing)
    {
        if (unitIconGroup == null) return null;
        if (itemPrefab == null) return null;
        if (content == null) return null;

        //既に、ScrollListContollerが追加されていたら、削除する
        if (content.gameObject.GetComponent<ScrollListContentController>() != null)
            content.gameObject.RemoveComponentImmediate<ScrollListContentController>();

        var listContoroller = content.gameObject.AddComponent<ScrollListContentController>();
        listContoroller.m_unitIconGroup = unitIconGroup;

        //オリジナルの関数を使う
        listContoroller.Init(TemplateTypes.ListUnitIcon, ListTypes.UnitData,
            itemPrefab, cols, width + spacing, height + spacing, 1f, false, false);

        return listContoroller;
    }

    /// <summary>
    /// The equip list manager is assigned before Init. Only the EquipListIcon and UnitIcon template
    /// types call Init, so a ListUnitIcon request returns a controller that has only m_equipListMng
    /// set.
    /// </summary>
    public static ScrollListContentController SetupScrollList(EquipListMng equipListMng, ListTypes listType,
        GameObject itemPrefab, TemplateTypes templateType, Transform content, int cols, int width, int height, int spacing, float iconScale,
        bool isEquipped, bool ignoreIsEquipItem = false)
    {
        if (equipListMng == null) return null;
        if (itemPrefab == null) return null;
        if (content == null) return null;

        //既に、ScrollListContollerが追加されていたら、削除する
        if (content.gameObject.GetComponent<ScrollListContentController>() != null)
            content.gameObject.RemoveComponentImmediate<ScrollListContentController>();

        var listContoroller = content.gameObject.AddComponent<ScrollListContentController>();
        listContoroller.m_equipListMng = equipListMng;

        if (templateType == TemplateTypes.EquipListIcon)
        {
            //オリジナルの関数を使う
            listContoroller.Init(TemplateTypes.EquipListIcon, listType,
                itemPrefab, cols, width + spacing, height + spacing, iconScale, isEquipped, ignoreIsEquipItem);
        }
        else if (templateType == TemplateTypes.UnitIcon)
        {
            listContoroller.Init(TemplateTypes.UnitIcon, listType,
                itemPrefab, cols, width + spacing, height + spacing, iconScale, isEquipped, ignoreIsEquipItem);
        }

        return listContoroller;
    }
}
