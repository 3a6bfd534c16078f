/*
 * Builds and runs a two-level makeup picker: a top row of category tabs, a bottom panel of item
 * cells for the chosen category, and a quit confirmation. LoadStandaloneUI picks the categories
 * from MainManager.LoadingOrder, or from a fixed default order, and passes each one to creatBody.
 * creatBody adds a tab only when that category is enabled and has items. Clicking a tab swaps the
 * tab sprites and calls clickBody, which empties the bottom panel, adds a "hide" cell, then
 * requests each item's icon and adds one cell for each texture that arrives. The selection lives
 * in MainManager's per-category select index fields, where -1 means the hide cell, and
 * Body_selectHighlight is re-parented onto whichever cell is selected.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI 管理
/// </summary>
public class UIManager : MonoBehaviour
{
    // 标准用户界面界面
    public GameObject PC_ContentController;
    // 上边栏标签父类
    public Transform Body_content_parent;
    // 上边栏标签 item
    public GameObject Body_content_item;
    // 图标 常态模式
    public Sprite MenuIcon_normal;
    // 图标 高亮模式
    public Sprite MenuIcon_highlight;

    // 隐藏模型贴图（无）
    public Texture Body_hide;
    // 下边栏选择框
    public RectTransform Body_selectHighlight;
    // 下边栏父类
    public Transform Content_parent;
    // 下边栏 item
    public GameObject Content_item;

    /// <summary>
    /// Category whose items currently fill the bottom panel. clickBody sets it, and every tab
    /// listener compares against it, so clicking the tab already shown does not rebuild the panel.
    /// It holds the enum's default value until the first tab click and is not reset by
    /// LoadStandaloneUI.
    /// </summary>
    private ResouresType currentResouresType;

    /// <summary>
    /// Left empty: nothing is built until LoadStandaloneUI is called.
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// 加载标准用户界面
    /// </summary>
    public void LoadStandaloneUI()
    {
        // Shows the picker root. clickBody also uses this object's transform as the parking parent
        // for the selection highlight while the old item cells are destroyed.
        this.PC_ContentController.SetActive(true);
        // Moves the tab row back to its origin before tabs are appended, so a row that was
        // scrolled or moved starts from its base position.
        this.Body_content_parent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

        // A non-null, non-empty LoadingOrder decides which categories get tabs and in what order.
        // Otherwise the fixed nine-category list below is used.
        if (MainManager.Instance.LoadingOrder != null && MainManager.Instance.LoadingOrder.Count > 0)
        {
            // Tabs are added as siblings in list order, so LoadingOrder sets their order in the
            // row. A type listed twice goes through creatBody twice and gets two tabs if it passes
            // the checks both times.
            for (int i = 0; i < MainManager.Instance.LoadingOrder.Count; i++)
            {
                // Each entry may still produce no tab; creatBody silently skips a category that is
                // disabled or has no items.
                creatBody(MainManager.Instance.LoadingOrder[i]);
            }
        }
        else
        {
            // Default order when no LoadingOrder was supplied. Every category still goes through
            // the same enable flag and Body list checks in creatBody.
            creatBody(ResouresType.Eyebrow);
            // Eyeline, eyeshadow and eyelash follow eyebrow, so their tabs come next in the row.
            creatBody(ResouresType.Eyeline);
            creatBody(ResouresType.Eyeshadow);
            creatBody(ResouresType.Eyelash);
            // Blush and mouth come after the eye categories.
            creatBody(ResouresType.Blush);
            creatBody(ResouresType.Mouth);
            // Glasses and contact lenses come next. Their item clicks differ: glasses load a
            // try-on model, while contact lenses go through LoadMakeUp.
            creatBody(ResouresType.Glasses);
            creatBody(ResouresType.Contactlenses);
            // Powdery is last. After this call LoadingOrder is set to null, so a later call to
            // LoadStandaloneUI falls back to this default list unless LoadingOrder is filled
            // again.
            creatBody(ResouresType.Powdery);
        }

        // 已加载 之后清除
        MainManager.Instance.LoadingOrder = null;
    }

    /// <summary>
    /// 创建 Body
    /// </summary>
    /// <param name="type"></param>
    private void creatBody(ResouresType type)
    {
        // Every case follows one pattern. It checks the category's enable flag and that its
        // manager's Body list is non-null and non-empty, clones Body_content_item under the tab
        // row, sets the icon, and wires a click. A type without a case adds nothing.
        switch (type)
        {
            case ResouresType.Eyebrow: // 眉毛
                // All three conditions must hold. A disabled category, or one whose Body list is
                // null or has zero entries, gets no tab, so its items can never be opened from
                // this UI.
                if (MainManager.Instance.m_Eyebrow_Enable == true && MainManager.Instance.eyebrowManager.Body != null && MainManager.Instance.eyebrowManager.Body.Count > 0)
                {
                    // Passing false for worldPositionStays keeps the template's local
                    // RectTransform values under the new parent, so the tab lays out like the
                    // template.
                    GameObject go = Instantiate(Body_content_item, this.Body_content_parent, false);
                    // The name only labels the object in the hierarchy. The click logic relies on
                    // the type captured in the lambda, not on this name.
                    go.name = "Eyebrow";
                    // The clone is activated explicitly so it shows even when the template itself
                    // is kept inactive.
                    go.SetActive(true);
                    // The tab picture is the first RawImage found under the clone. It shows the
                    // manager's menu_icon, and SetNativeSize resizes it to that texture's pixel
                    // size, so icons of different sizes give tabs of different sizes.
                    RawImage go_image = go.GetComponentInChildren<RawImage>();
                    go_image.texture = MainManager.Instance.eyebrowManager.menu_icon;
                    go_image.SetNativeSize();

                    // The button's own Image is the tab background whose sprite toggles between
                    // MenuIcon_normal and MenuIcon_highlight. RemoveAllListeners drops any runtime
                    // listeners first, so only the lambda below responds.
                    Button __Button = go.GetComponent<Button>();
                    __Button.onClick.RemoveAllListeners();
                    __Button.onClick.AddListener(() => 
                    {
                        // Clicking the tab whose category is already open does nothing: no sprite
                        // change and no panel rebuild.
                        if (currentResouresType != ResouresType.Eyebrow)
                        {
                            // Resets every active Button under the tab row to the normal sprite,
                            // then highlights this one. After each click, only the clicked tab
                            // shows MenuIcon_highlight.
                            Button[] buttons = this.Body_content_parent.GetComponentsInChildren<Button>();
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                buttons[i].GetComponent<Image>().sprite = MenuIcon_normal;
                            }
                            __Button.GetComponent<Image>().sprite = MenuIcon_highlight;

                            // Called after the sprite swap. clickBody records Eyebrow in
                            // currentResouresType, which is what makes the guard above skip later
                            // clicks on this tab.
                            clickBody(ResouresType.Eyebrow);
                        }
                    });
                }
                break;
            // Same pattern as eyebrow, but reads m_Eyeline_Enable, eyelineManager.Body and
            // eyelineManager.menu_icon.
            case ResouresType.Eyeline: // 眼线
                if (MainManager.Instance.m_Eyeline_Enable == true && MainManager.Instance.eyelineManager.Body != null && MainManager.Instance.eyelineManager.Body.Count > 0)
                {
                    GameObject go = Instantiate(Body_content_item, this.Body_content_parent, false);
                    go.name = "Eyeline";
                    go.SetActive(true);
                    RawImage go_image = go.GetComponentInChildren<RawImage>();
                    go_image.texture = MainManager.Instance.eyelineManager.menu_icon;
                    go_image.SetNativeSize();

                    Button __Button = go.GetComponent<Button>();
                    __Button.onClick.RemoveAllListeners();
                    __Button.onClick.AddListener(() => 
                    {
                        // Compares against the Eyeline constant captured in this case, so each tab
                        // guards only its own category.
                        if (currentResouresType != ResouresType.Eyeline)
                        {
                            Button[] buttons = this.Body_content_parent.GetComponentsInChildren<Button>();
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                buttons[i].GetComponent<Image>().sprite = MenuIcon_normal;
                            }
                            // Only the clicked button gets MenuIcon_highlight. The loop above has
                            // already reset the others, including a previously highlighted eyebrow
                            // tab.
                            __Button.GetComponent<Image>().sprite = MenuIcon_highlight;

                            clickBody(ResouresType.Eyeline);
                        }
                    });
                }
                break;
            // Eyeshadow tab: gated by m_Eyeshadow_Enable and a non-empty eyeshadowManager.Body,
            // and its icon is eyeshadowManager.menu_icon.
            case ResouresType.Eyeshadow: // 眼影
                if (MainManager.Instance.m_Eyeshadow_Enable == true && MainManager.Instance.eyeshadowManager.Body != null && MainManager.Instance.eyeshadowManager.Body.Count > 0)
                {
                    GameObject go = Instantiate(Body_content_item, this.Body_content_parent, false);
                    go.name = "Eyeshadow";
                    go.SetActive(true);
                    RawImage go_image = go.GetComponentInChildren<RawImage>();
                    go_image.texture = MainManager.Instance.eyeshadowManager.menu_icon;
                    go_image.SetNativeSize();

                    Button __Button = go.GetComponent<Button>();
                    __Button.onClick.RemoveAllListeners();
                    __Button.onClick.AddListener(() => 
                    {
                        if (currentResouresType != ResouresType.Eyeshadow)
                        {
                            Button[] buttons = this.Body_content_parent.GetComponentsInChildren<Button>();
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                buttons[i].GetComponent<Image>().sprite = MenuIcon_normal;
                            }
                            __Button.GetComponent<Image>().sprite = MenuIcon_highlight;

                            // Opens the eyeshadow items in the bottom panel, replacing whatever
                            // category was shown.
                            clickBody(ResouresType.Eyeshadow);
                        }
                    });
                }
                break;
            // Eyelash tab: gated by m_Eyelash_Enable and a non-empty eyelashManager.Body, and its
            // icon comes from eyelashManager.menu_icon.
            case ResouresType.Eyelash: // 睫毛
                if (MainManager.Instance.m_Eyelash_Enable == true && MainManager.Instance.eyelashManager.Body != null && MainManager.Instance.eyelashManager.Body.Count > 0)
                {
                    GameObject go = Instantiate(Body_content_item, this.Body_content_parent, false);
                    go.name = "Eyelash";
                    go.SetActive(true);
                    RawImage go_image = go.GetComponentInChildren<RawImage>();
                    go_image.texture = MainManager.Instance.eyelashManager.menu_icon;
                    go_image.SetNativeSize();

                    Button __Button = go.GetComponent<Button>();
                    __Button.onClick.RemoveAllListeners();
                    __Button.onClick.AddListener(() => 
                    {
                        if (currentResouresType != ResouresType.Eyelash)
                        {
                            // Collects the buttons at click time, not at creation, so tabs added
                            // after this one are also reset to the normal sprite.
                            Button[] buttons = this.Body_content_parent.GetComponentsInChildren<Button>();
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                buttons[i].GetComponent<Image>().sprite = MenuIcon_normal;
                            }
                            __Button.GetComponent<Image>().sprite = MenuIcon_highlight;

                            clickBody(ResouresType.Eyelash);
                        }
                    });
                }
                break;
            // Blush tab: gated by m_Blush_Enable and a non-empty blushManager.Body, and its icon
            // comes from blushManager.menu_icon.
            case ResouresType.Blush: // 腮红
                if (MainManager.Instance.m_Blush_Enable == true && MainManager.Instance.blushManager.Body != null && MainManager.Instance.blushManager.Body.Count > 0)
                {
                    GameObject go = Instantiate(Body_content_item, this.Body_content_parent, false);
                    go.name = "Blush";
                    go.SetActive(true);
                    RawImage go_image = go.GetComponentInChildren<RawImage>();
                    go_image.texture = MainManager.Instance.blushManager.menu_icon;
                    go_image.SetNativeSize();

                    Button __Button = go.GetComponent<Button>();
                    __Button.onClick.RemoveAllListeners();
                    __Button.onClick.AddListener(() => 
                    {
                        if (currentResouresType != ResouresType.Blush)
                        {
                            Button[] buttons = this.Body_content_parent.GetComponentsInChildren<Button>();
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                buttons[i].GetComponent<Image>().sprite = MenuIcon_normal;
                            }
                            __Button.GetComponent<Image>().sprite = MenuIcon_highlight;

                            // Opens the blush items in the bottom panel.
                            clickBody(ResouresType.Blush);
                        }
                    });
                }
                break;
            // Mouth tab: gated by m_Mouth_Enable and a non-empty mouthManager.Body, and its icon
            // comes from mouthManager.menu_icon.
            case ResouresType.Mouth: // 唇上妆
                if (MainManager.Instance.m_Mouth_Enable == true && MainManager.Instance.mouthManager.Body != null && MainManager.Instance.mouthManager.Body.Count > 0)
                {
                    GameObject go = Instantiate(Body_content_item, this.Body_content_parent, false);
                    go.name = "Mouth";
                    go.SetActive(true);
                    RawImage go_image = go.GetComponentInChildren<RawImage>();
                    go_image.texture = MainManager.Instance.mouthManager.menu_icon;
                    go_image.SetNativeSize();

                    Button __Button = go.GetComponent<Button>();
                    __Button.onClick.RemoveAllListeners();
                    __Button.onClick.AddListener(() => 
                    {
                        if (currentResouresType != ResouresType.Mouth)
                        {
                            Button[] buttons = this.Body_content_parent.GetComponentsInChildren<Button>();
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                buttons[i].GetComponent<Image>().sprite = MenuIcon_normal;
                            }
                            __Button.GetComponent<Image>().sprite = MenuIcon_highlight;

                            // Opens the mouth items in the bottom panel.
                            clickBody(ResouresType.Mouth);
                        }
                    });
                }
                break;
            // Glasses tab: gated by m_Glasses_Enable and a non-empty glassesManager.Body. Clicking
            // it also triggers the glasses-specific reset at the top of clickBody.
            case ResouresType.Glasses: // 眼镜
                if (MainManager.Instance.m_Glasses_Enable == true && MainManager.Instance.glassesManager.Body != null && MainManager.Instance.glassesManager.Body.Count > 0)
                {
                    GameObject go = Instantiate(Body_content_item, this.Body_content_parent, false);
                    go.name = "Glasses";
                    go.SetActive(true);
                    RawImage go_image = go.GetComponentInChildren<RawImage>();
                    go_image.texture = MainManager.Instance.glassesManager.menu_icon;
                    go_image.SetNativeSize();

                    Button __Button = go.GetComponent<Button>();
                    __Button.onClick.RemoveAllListeners();
                    __Button.onClick.AddListener(() => 
                    {
                        if (currentResouresType != ResouresType.Glasses)
                        {
                            Button[] buttons = this.Body_content_parent.GetComponentsInChildren<Button>();
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                buttons[i].GetComponent<Image>().sprite = MenuIcon_normal;
                            }
                            __Button.GetComponent<Image>().sprite = MenuIcon_highlight;

                            // Unlike the other categories, opening glasses through clickBody
                            // resets both the glasses and contact lens select indices and clears
                            // the try-on model.
                            clickBody(ResouresType.Glasses);
                        }
                    });
                }
                break;
            // Contact lens tab: gated by m_Contactlenses_Enable and a non-empty
            // contactlensesManager.Body, and its icon comes from contactlensesManager.menu_icon.
            case ResouresType.Contactlenses: // 美瞳
                if (MainManager.Instance.m_Contactlenses_Enable == true && MainManager.Instance.contactlensesManager.Body != null && MainManager.Instance.contactlensesManager.Body.Count > 0)
                {
                    GameObject go = Instantiate(Body_content_item, this.Body_content_parent, false);
                    go.name = "Contactlenses";
                    go.SetActive(true);
                    RawImage go_image = go.GetComponentInChildren<RawImage>();
                    go_image.texture = MainManager.Instance.contactlensesManager.menu_icon;
                    go_image.SetNativeSize();

                    Button __Button = go.GetComponent<Button>();
                    __Button.onClick.RemoveAllListeners();
                    __Button.onClick.AddListener(() => 
                    {
                        if (currentResouresType != ResouresType.Contactlenses)
                        {
                            Button[] buttons = this.Body_content_parent.GetComponentsInChildren<Button>();
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                buttons[i].GetComponent<Image>().sprite = MenuIcon_normal;
                            }
                            __Button.GetComponent<Image>().sprite = MenuIcon_highlight;

                            // Opens the contact lens items. No selection reset happens for this
                            // category, so a stored contact lens index is still highlighted if its
                            // cell loads.
                            clickBody(ResouresType.Contactlenses);
                        }
                    });
                }
                break;
            // Powdery tab: gated by m_Powdery_Enable and a non-empty powderyManager.Body, and its
            // icon comes from powderyManager.menu_icon.
            case ResouresType.Powdery: // 粉底
                if (MainManager.Instance.m_Powdery_Enable == true && MainManager.Instance.powderyManager.Body != null && MainManager.Instance.powderyManager.Body.Count > 0)
                {
                    GameObject go = Instantiate(Body_content_item, this.Body_content_parent, false);
                    go.name = "Powdery";
                    go.SetActive(true);
                    RawImage go_image = go.GetComponentInChildren<RawImage>();
                    go_image.texture = MainManager.Instance.powderyManager.menu_icon;
                    go_image.SetNativeSize();

                    Button __Button = go.GetComponent<Button>();
                    __Button.onClick.RemoveAllListeners();
                    __Button.onClick.AddListener(() => 
                    {
                        if (currentResouresType != ResouresType.Powdery)
                        {
                            Button[] buttons = this.Body_content_parent.GetComponentsInChildren<Button>();
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                buttons[i].GetComponent<Image>().sprite = MenuIcon_normal;
                            }
                            __Button.GetComponent<Image>().sprite = MenuIcon_highlight;

                            // Opens the powdery items in the bottom panel.
                            clickBody(ResouresType.Powdery);
                        }
                    });
                }
                // Any other ResouresType value falls through the switch and adds no tab.
                break;
        }
    }


    /// <summary>
    /// 点击 Body 
    /// </summary>
    private void clickBody(ResouresType type)
    {
        // Only for glasses, both m_Glasses_selectIndex and m_Contactlenses_selectIndex are set to
        // -1 and the try-on model is cleared before the cells are built. The cells then see -1,
        // and the highlight goes to the hide cell once any icon loads. contactlensesManager.Revoke
        // is not called here.
        if (type == ResouresType.Glasses)
        {
            MainManager.Instance.m_Glasses_selectIndex = -1;
            MainManager.Instance.m_Contactlenses_selectIndex = -1;

            // 清除试戴模型
            MainManager.Instance.resourceManager.clearTryModel();
        }

        // Recorded before the rebuild, so a second click on the same tab is ignored by the tab
        // listener from now on.
        this.currentResouresType = type;
        // The highlight is moved out from under the old cells before they are destroyed below.
        // Otherwise it would be destroyed along with the cell it sat on.
        this.Body_selectHighlight.SetParent(this.PC_ContentController.transform);
        // Parks the highlight at an offset of -10000 on both axes under PC_ContentController. It
        // stays there until an icon callback or a click moves it onto a cell.
        this.Body_selectHighlight.anchoredPosition3D = new Vector3(-10000f, -10000f, 0f);

        /// 处理 content
        Button[] _buttons = this.Content_parent.GetComponentsInChildren<Button>();
        // Every active button under Content_parent is removed, including the previous hide cell,
        // since the hide cell is also a Button.
        for (int i = 0; i < _buttons.Length; i++)
        {
            // DestroyImmediate removes the old cells now rather than at the end of the frame, so
            // they are gone before this call adds the new hide and item cells.
            DestroyImmediate(_buttons[i].gameObject);
        }
        // Returns the item panel to its origin so the new list starts at its base position, not
        // where the previous category was scrolled to.
        this.Content_parent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

        // 添加隐藏
        GameObject go_hide = Instantiate(Content_item, this.Content_parent, false);
        // Named "-1" to match the value every select index uses for "nothing applied", the same
        // value the hide listeners store.
        go_hide.name = "-1";
        go_hide.SetActive(true);
        // The hide cell's RawImage sits on the cloned root and shows Body_hide, unlike the tab
        // template, whose RawImage is found among its children.
        go_hide.GetComponent<RawImage>().texture = Body_hide;
        // Shared by every icon callback created in this call. The first callback that places the
        // highlight sets it to true, and every later callback skips placement.
        bool __selectHighlight = false;
        // The hide cell's listener depends on the category and is added after each case's loop.
        // RemoveAllListeners first drops runtime listeners, so only that one fires.
        Button _button_hide = go_hide.GetComponent<Button>();
        _button_hide.onClick.RemoveAllListeners();

        // In each case, every Body entry with a non-empty icon_path gets its icon requested from
        // adaptation_path + icon_path, and a cell is built when a non-null texture arrives.
        // Entries that are skipped or fail to load get no cell but keep their index, so cell names
        // still match Body positions.
        switch (type)
        {
            case ResouresType.Eyebrow: // 眉毛
                // With a null Body list the panel holds only the hide cell, and the highlight
                // stays parked because no callback runs.
                if (MainManager.Instance.eyebrowManager.Body != null)
                {
                    // Example: m_Eyebrow_selectIndex is 2 and four entries all load. The callbacks
                    // for 0 and 1 match nothing, the one for 2 moves the highlight under cell "2"
                    // and sets the flag, and the one for 3 skips placement.
                    for (int i = 0; i < MainManager.Instance.eyebrowManager.Body.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(MainManager.Instance.eyebrowManager.Body[i].icon_path))
                        {
                            // A per-iteration copy for the lambdas. A for-loop variable is shared
                            // by all iterations, so capturing i would make every callback see the
                            // final count.
                            int __index = i;
                            // Cells are built only inside this callback, so their order in the
                            // panel follows the order in which the callbacks run.
                            MainManager.Instance.resourceManager.LoadImage(MainManager.Instance.adaptation_path + MainManager.Instance.eyebrowManager.Body[__index].icon_path, (Texture2D texture) =>
                            {
                                // A null texture means no cell for this entry, and it can never be
                                // selected from the panel during this build.
                                if (texture != null)
                                {
                                    GameObject go_sub = Instantiate(Content_item, this.Content_parent, false);
                                    // The cell's name is its Body index as text. The click handler
                                    // parses the name back into m_Eyebrow_selectIndex, so the name
                                    // must stay that integer.
                                    go_sub.name = __index + string.Empty;
                                    go_sub.SetActive(true);

                                    RawImage go_image = go_sub.GetComponent<RawImage>();
                                    go_image.texture = texture;
                                    // Placement happens at most once per build because of the
                                    // shared flag, even though every callback reaches this check.
                                    if (!__selectHighlight)
                                    {
                                        // The stored eyebrow selection matches this entry, so the
                                        // highlight goes onto this cell.
                                        if (MainManager.Instance.m_Eyebrow_selectIndex == __index)
                                        {
                                            this.Body_selectHighlight.SetParent(go_sub.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                        else if (MainManager.Instance.m_Eyebrow_selectIndex == -1 && !__selectHighlight)
                                        {
                                            this.Body_selectHighlight.SetParent(go_hide.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                    }

                                    // Each item cell gets one listener that moves the highlight
                                    // onto it, stores its index and applies that entry.
                                    Button _button = go_sub.GetComponent<Button>();
                                    _button.onClick.RemoveAllListeners();
                                    _button.onClick.AddListener(() =>
                                    {
                                        this.Body_selectHighlight.SetParent(_button.transform);
                                        this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                        // Passes MainManager's field as the out argument, so the
                                        // parsed name is written straight into the shared eyebrow
                                        // selection. The name was set from __index above, so it
                                        // parses back to that index.
                                        int.TryParse(_button.name, out MainManager.Instance.m_Eyebrow_selectIndex);
                                        // Passes the entry's target_path to
                                        // Unity2Native.LoadMakeUp as is, without the
                                        // adaptation_path prefix used for the icon.
                                        MainManager.Instance.Unity2Native.LoadMakeUp(MainManager.Instance.eyebrowManager.Body[__index].target_path);
                                    });
                                }
                            });
                        }
                    }
                }
                // The hide cell is wired even when Body is null. Clicking it moves the highlight
                // there, stores -1 and calls eyebrowManager.Revoke.
                _button_hide.onClick.AddListener(() =>
                {
                    this.Body_selectHighlight.SetParent(_button_hide.transform);
                    this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                    MainManager.Instance.m_Eyebrow_selectIndex = -1;
                    MainManager.Instance.eyebrowManager.Revoke();
                });
                break;
            // Eyeline items: same build as eyebrow, but reading eyelineManager.Body and
            // m_Eyeline_selectIndex.
            case ResouresType.Eyeline: // 眼线
                if (MainManager.Instance.eyelineManager.Body != null)
                {
                    for (int i = 0; i < MainManager.Instance.eyelineManager.Body.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(MainManager.Instance.eyelineManager.Body[i].icon_path))
                        {
                            // Copied so each eyeline callback and click handler keeps its own
                            // entry index.
                            int __index = i;
                            MainManager.Instance.resourceManager.LoadImage(MainManager.Instance.adaptation_path + MainManager.Instance.eyelineManager.Body[__index].icon_path, (Texture2D texture) =>
                            {
                                if (texture != null)
                                {
                                    GameObject go_sub = Instantiate(Content_item, this.Content_parent, false);
                                    // The name "0", "1", and so on is what TryParse turns back
                                    // into m_Eyeline_selectIndex on click.
                                    go_sub.name = __index + string.Empty;
                                    go_sub.SetActive(true);

                                    RawImage go_image = go_sub.GetComponent<RawImage>();
                                    go_image.texture = texture;
                                    if (!__selectHighlight)
                                    {
                                        // Example: m_Eyeline_selectIndex is 0 and entry 0's icon
                                        // is empty. No cell "0" is built, no callback matches, and
                                        // the highlight stays parked.
                                        if (MainManager.Instance.m_Eyeline_selectIndex == __index)
                                        {
                                            this.Body_selectHighlight.SetParent(go_sub.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                        else if (MainManager.Instance.m_Eyeline_selectIndex == -1 && !__selectHighlight)
                                        {
                                            this.Body_selectHighlight.SetParent(go_hide.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                    }

                                    Button _button = go_sub.GetComponent<Button>();
                                    _button.onClick.RemoveAllListeners();
                                    _button.onClick.AddListener(() =>
                                    {
                                        this.Body_selectHighlight.SetParent(_button.transform);
                                        this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                        // Stores the parsed index into m_Eyeline_selectIndex, then
                                        // applies eyelineManager.Body[__index].target_path through
                                        // LoadMakeUp.
                                        int.TryParse(_button.name, out MainManager.Instance.m_Eyeline_selectIndex);
                                        MainManager.Instance.Unity2Native.LoadMakeUp(MainManager.Instance.eyelineManager.Body[__index].target_path);
                                    });
                                }
                            });
                        }
                    }
                }
                // The eyeline hide click stores -1 in m_Eyeline_selectIndex and calls
                // eyelineManager.Revoke.
                _button_hide.onClick.AddListener(() =>
                {
                    this.Body_selectHighlight.SetParent(_button_hide.transform);
                    this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                    MainManager.Instance.m_Eyeline_selectIndex = -1;
                    MainManager.Instance.eyelineManager.Revoke();
                });
                break;
            // Eyeshadow items: same build, reading eyeshadowManager.Body and
            // m_Eyeshadow_selectIndex.
            case ResouresType.Eyeshadow: // 眼影
                if (MainManager.Instance.eyeshadowManager.Body != null)
                {
                    
                    for (int i = 0; i < MainManager.Instance.eyeshadowManager.Body.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(MainManager.Instance.eyeshadowManager.Body[i].icon_path))
                        {
                            // Per-iteration copy for the eyeshadow callbacks.
                            int __index = i;
                            MainManager.Instance.resourceManager.LoadImage(MainManager.Instance.adaptation_path + MainManager.Instance.eyeshadowManager.Body[__index].icon_path, (Texture2D texture) =>
                            {
                                if (texture != null)
                                {
                                    GameObject go_sub = Instantiate(Content_item, this.Content_parent, false);
                                    go_sub.name = __index + string.Empty;
                                    go_sub.SetActive(true);

                                    RawImage go_image = go_sub.GetComponent<RawImage>();
                                    go_image.texture = texture;
                                    // Skipped once any earlier eyeshadow callback in this build
                                    // has placed the highlight.
                                    if (!__selectHighlight)
                                    {
                                        if (MainManager.Instance.m_Eyeshadow_selectIndex == __index)
                                        {
                                            this.Body_selectHighlight.SetParent(go_sub.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                        else if (MainManager.Instance.m_Eyeshadow_selectIndex == -1 && !__selectHighlight)
                                        {
                                            this.Body_selectHighlight.SetParent(go_hide.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                    }

                                    Button _button = go_sub.GetComponent<Button>();
                                    _button.onClick.RemoveAllListeners();
                                    _button.onClick.AddListener(() =>
                                    {
                                        this.Body_selectHighlight.SetParent(_button.transform);
                                        this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                        // Updates m_Eyeshadow_selectIndex, so reopening this tab
                                        // later highlights the same cell.
                                        int.TryParse(_button.name, out MainManager.Instance.m_Eyeshadow_selectIndex);
                                        MainManager.Instance.Unity2Native.LoadMakeUp(MainManager.Instance.eyeshadowManager.Body[__index].target_path);
                                    });
                                }
                            });
                        }
                    }
                }
                // The eyeshadow hide click stores -1 and calls eyeshadowManager.Revoke.
                _button_hide.onClick.AddListener(() =>
                {
                    this.Body_selectHighlight.SetParent(_button_hide.transform);
                    this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                    MainManager.Instance.m_Eyeshadow_selectIndex = -1;
                    MainManager.Instance.eyeshadowManager.Revoke();
                });
                break;
            // Eyelash items: same build, reading eyelashManager.Body and m_Eyelash_selectIndex.
            case ResouresType.Eyelash: // 睫毛
                if (MainManager.Instance.eyelashManager.Body != null)
                {
                    for (int i = 0; i < MainManager.Instance.eyelashManager.Body.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(MainManager.Instance.eyelashManager.Body[i].icon_path))
                        {
                            // Per-iteration copy for the eyelash callbacks.
                            int __index = i;
                            MainManager.Instance.resourceManager.LoadImage(MainManager.Instance.adaptation_path + MainManager.Instance.eyelashManager.Body[__index].icon_path, (Texture2D texture) =>
                            {
                                if (texture != null)
                                {
                                    GameObject go_sub = Instantiate(Content_item, this.Content_parent, false);
                                    go_sub.name = __index + string.Empty;
                                    go_sub.SetActive(true);

                                    RawImage go_image = go_sub.GetComponent<RawImage>();
                                    go_image.texture = texture;
                                    if (!__selectHighlight)
                                    {
                                        // A stored eyelash index equal to this entry's index
                                        // claims the highlight for this cell.
                                        if (MainManager.Instance.m_Eyelash_selectIndex == __index)
                                        {
                                            this.Body_selectHighlight.SetParent(go_sub.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                        else if (MainManager.Instance.m_Eyelash_selectIndex == -1 && !__selectHighlight)
                                        {
                                            this.Body_selectHighlight.SetParent(go_hide.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                    }

                                    Button _button = go_sub.GetComponent<Button>();
                                    _button.onClick.RemoveAllListeners();
                                    _button.onClick.AddListener(() =>
                                    {
                                        this.Body_selectHighlight.SetParent(_button.transform);
                                        this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                        // Writes the parsed index into m_Eyelash_selectIndex, then
                                        // applies the eyelash entry through LoadMakeUp.
                                        int.TryParse(_button.name, out MainManager.Instance.m_Eyelash_selectIndex);
                                        MainManager.Instance.Unity2Native.LoadMakeUp(MainManager.Instance.eyelashManager.Body[__index].target_path);
                                    });
                                }
                            });
                        }
                    }
                }
                // The eyelash hide click stores -1 and calls eyelashManager.Revoke.
                _button_hide.onClick.AddListener(() =>
                {
                    this.Body_selectHighlight.SetParent(_button_hide.transform);
                    this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                    MainManager.Instance.m_Eyelash_selectIndex = -1;
                    MainManager.Instance.eyelashManager.Revoke();
                });
                break;
            // Blush items: same build, reading blushManager.Body and m_Blush_selectIndex.
            case ResouresType.Blush: // 腮红
                if (MainManager.Instance.blushManager.Body != null)
                {
                    for (int i = 0; i < MainManager.Instance.blushManager.Body.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(MainManager.Instance.blushManager.Body[i].icon_path))
                        {
                            // Per-iteration copy for the blush callbacks.
                            int __index = i;
                            MainManager.Instance.resourceManager.LoadImage(MainManager.Instance.adaptation_path + MainManager.Instance.blushManager.Body[__index].icon_path, (Texture2D texture) =>
                            {
                                if (texture != null)
                                {
                                    GameObject go_sub = Instantiate(Content_item, this.Content_parent, false);
                                    go_sub.name = __index + string.Empty;
                                    go_sub.SetActive(true);

                                    RawImage go_image = go_sub.GetComponent<RawImage>();
                                    go_image.texture = texture;
                                    if (!__selectHighlight)
                                    {
                                        // The highlight goes onto this blush cell when
                                        // m_Blush_selectIndex equals its index.
                                        if (MainManager.Instance.m_Blush_selectIndex == __index)
                                        {
                                            this.Body_selectHighlight.SetParent(go_sub.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                        else if (MainManager.Instance.m_Blush_selectIndex == -1 && !__selectHighlight)
                                        {
                                            this.Body_selectHighlight.SetParent(go_hide.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                    }

                                    Button _button = go_sub.GetComponent<Button>();
                                    _button.onClick.RemoveAllListeners();
                                    _button.onClick.AddListener(() =>
                                    {
                                        this.Body_selectHighlight.SetParent(_button.transform);
                                        this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                        // Writes into m_Blush_selectIndex, then applies
                                        // blushManager.Body[__index].target_path through
                                        // LoadMakeUp.
                                        int.TryParse(_button.name, out MainManager.Instance.m_Blush_selectIndex);
                                        MainManager.Instance.Unity2Native.LoadMakeUp(MainManager.Instance.blushManager.Body[__index].target_path);
                                    });
                                }
                            });
                        }
                    }
                }
                // The blush hide click stores -1 and calls blushManager.Revoke.
                _button_hide.onClick.AddListener(() =>
                {
                    this.Body_selectHighlight.SetParent(_button_hide.transform);
                    this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                    MainManager.Instance.m_Blush_selectIndex = -1;
                    MainManager.Instance.blushManager.Revoke();
                });
                break;
            // Mouth items: same build, reading mouthManager.Body and m_Mouth_selectIndex.
            case ResouresType.Mouth: // 嘴上妆
                if (MainManager.Instance.mouthManager.Body != null)
                {
                    for (int i = 0; i < MainManager.Instance.mouthManager.Body.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(MainManager.Instance.mouthManager.Body[i].icon_path))
                        {
                            // Per-iteration copy for the mouth callbacks.
                            int __index = i;
                            MainManager.Instance.resourceManager.LoadImage(MainManager.Instance.adaptation_path + MainManager.Instance.mouthManager.Body[__index].icon_path, (Texture2D texture) =>
                            {
                                if (texture != null)
                                {
                                    GameObject go_sub = Instantiate(Content_item, this.Content_parent, false);
                                    go_sub.name = __index + string.Empty;
                                    go_sub.SetActive(true);

                                    RawImage go_image = go_sub.GetComponent<RawImage>();
                                    go_image.texture = texture;
                                    if (!__selectHighlight)
                                    {
                                        // The highlight goes onto this mouth cell when
                                        // m_Mouth_selectIndex equals its index.
                                        if (MainManager.Instance.m_Mouth_selectIndex == __index)
                                        {
                                            this.Body_selectHighlight.SetParent(go_sub.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                        else if (MainManager.Instance.m_Mouth_selectIndex == -1 && !__selectHighlight)
                                        {
                                            this.Body_selectHighlight.SetParent(go_hide.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                    }

                                    Button _button = go_sub.GetComponent<Button>();
                                    _button.onClick.RemoveAllListeners();
                                    _button.onClick.AddListener(() =>
                                    {
                                        this.Body_selectHighlight.SetParent(_button.transform);
                                        this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                        // Writes into m_Mouth_selectIndex, then applies the mouth
                                        // entry through LoadMakeUp.
                                        int.TryParse(_button.name, out MainManager.Instance.m_Mouth_selectIndex);
                                        MainManager.Instance.Unity2Native.LoadMakeUp(MainManager.Instance.mouthManager.Body[__index].target_path);
                                    });
                                }
                            });
                        }
                    }
                }
                // The mouth hide click stores -1 and calls mouthManager.Revoke.
                _button_hide.onClick.AddListener(() =>
                {
                    this.Body_selectHighlight.SetParent(_button_hide.transform);
                    this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                    MainManager.Instance.m_Mouth_selectIndex = -1;
                    MainManager.Instance.mouthManager.Revoke();
                });
                break;
            // Glasses items: the cells are built the same way, but a click loads a try-on model
            // instead of calling LoadMakeUp. By this point m_Glasses_selectIndex is always -1
            // because of the reset at the top.
            case ResouresType.Glasses: // 眼镜
                if (MainManager.Instance.glassesManager.Body != null)
                {
                    for (int i = 0; i < MainManager.Instance.glassesManager.Body.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(MainManager.Instance.glassesManager.Body[i].icon_path))
                        {
                            // Per-iteration copy for the glasses callbacks.
                            int __index = i;
                            MainManager.Instance.resourceManager.LoadImage(MainManager.Instance.adaptation_path + MainManager.Instance.glassesManager.Body[__index].icon_path, (Texture2D texture) =>
                            {
                                if (texture != null)
                                {
                                    GameObject go_sub = Instantiate(Content_item, this.Content_parent, false);
                                    go_sub.name = __index + string.Empty;
                                    go_sub.SetActive(true);

                                    RawImage go_image = go_sub.GetComponent<RawImage>();
                                    go_image.texture = texture;
                                    if (!__selectHighlight)
                                    {
                                        // Never matches in this build, since the index was just
                                        // reset to -1. The else branch below puts the highlight on
                                        // the hide cell when the first glasses icon arrives.
                                        if (MainManager.Instance.m_Glasses_selectIndex == __index)
                                        {
                                            this.Body_selectHighlight.SetParent(go_sub.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                        else if (MainManager.Instance.m_Glasses_selectIndex == -1 && !__selectHighlight)
                                        {
                                            this.Body_selectHighlight.SetParent(go_hide.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                    }

                                    Button _button = go_sub.GetComponent<Button>();
                                    _button.onClick.RemoveAllListeners();
                                    _button.onClick.AddListener(() =>
                                    {
                                        this.Body_selectHighlight.SetParent(_button.transform);
                                        this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                        // After storing the index, the click calls
                                        // resourceManager.reqTryGlasses with adaptation_path +
                                        // target_path, a prefix the LoadMakeUp categories do not
                                        // add, and with the resource manager's LoadedStateForModel
                                        // as the callback.
                                        int.TryParse(_button.name, out MainManager.Instance.m_Glasses_selectIndex);
                                        // 加载试戴模型
                                        MainManager.Instance.resourceManager.reqTryGlasses(MainManager.Instance.adaptation_path + MainManager.Instance.glassesManager.Body[__index].target_path, 2, null, MainManager.Instance.resourceManager.LoadedStateForModel, 30);
                                    });
                                }
                            });
                        }
                    }
                }
                // The glasses hide click stores -1 and calls clearTryModel instead of a Revoke.
                // m_Contactlenses_selectIndex is left unchanged here.
                _button_hide.onClick.AddListener(() =>
                {
                    this.Body_selectHighlight.SetParent(_button_hide.transform);
                    this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                    MainManager.Instance.m_Glasses_selectIndex = -1;
                    // 清除试戴模型
                    MainManager.Instance.resourceManager.clearTryModel();
                });
                break;
            // Contact lens items: same build as the makeup categories, reading
            // contactlensesManager.Body and m_Contactlenses_selectIndex, and applied through
            // LoadMakeUp.
            case ResouresType.Contactlenses: // 美瞳
                if (MainManager.Instance.contactlensesManager.Body != null)
                {
                    for (int i = 0; i < MainManager.Instance.contactlensesManager.Body.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(MainManager.Instance.contactlensesManager.Body[i].icon_path))
                        {
                            // Per-iteration copy for the contact lens callbacks.
                            int __index = i;
                            MainManager.Instance.resourceManager.LoadImage(MainManager.Instance.adaptation_path + MainManager.Instance.contactlensesManager.Body[__index].icon_path, (Texture2D texture) =>
                            {
                                if (texture != null)
                                {
                                    GameObject go_sub = Instantiate(Content_item, this.Content_parent, false);
                                    go_sub.name = __index + string.Empty;
                                    go_sub.SetActive(true);

                                    RawImage go_image = go_sub.GetComponent<RawImage>();
                                    go_image.texture = texture;
                                    if (!__selectHighlight)
                                    {
                                        // A stored contact lens index survives between visits to
                                        // this tab, unless the glasses tab was opened in between,
                                        // which resets it to -1.
                                        if (MainManager.Instance.m_Contactlenses_selectIndex == __index)
                                        {
                                            this.Body_selectHighlight.SetParent(go_sub.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                        else if (MainManager.Instance.m_Contactlenses_selectIndex == -1 && !__selectHighlight)
                                        {
                                            this.Body_selectHighlight.SetParent(go_hide.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                    }

                                    Button _button = go_sub.GetComponent<Button>();
                                    _button.onClick.RemoveAllListeners();
                                    _button.onClick.AddListener(() =>
                                    {
                                        this.Body_selectHighlight.SetParent(_button.transform);
                                        this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                        // Writes into m_Contactlenses_selectIndex, then applies
                                        // the contact lens entry through LoadMakeUp.
                                        int.TryParse(_button.name, out MainManager.Instance.m_Contactlenses_selectIndex);
                                        MainManager.Instance.Unity2Native.LoadMakeUp(MainManager.Instance.contactlensesManager.Body[__index].target_path);
                                    });
                                }
                            });
                        }
                    }
                }
                // The contact lens hide click stores -1 and calls contactlensesManager.Revoke.
                _button_hide.onClick.AddListener(() =>
                {
                    this.Body_selectHighlight.SetParent(_button_hide.transform);
                    this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                    MainManager.Instance.m_Contactlenses_selectIndex = -1;
                    MainManager.Instance.contactlensesManager.Revoke();
                });
                break;
            // Powdery items: same build, reading powderyManager.Body and m_Powdery_selectIndex.
            case ResouresType.Powdery: // 粉底
                if (MainManager.Instance.powderyManager.Body != null)
                {
                    for (int i = 0; i < MainManager.Instance.powderyManager.Body.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(MainManager.Instance.powderyManager.Body[i].icon_path))
                        {
                            // Per-iteration copy for the powdery callbacks.
                            int __index = i;
                            MainManager.Instance.resourceManager.LoadImage(MainManager.Instance.adaptation_path + MainManager.Instance.powderyManager.Body[__index].icon_path, (Texture2D texture) =>
                            {
                                if (texture != null)
                                {
                                    GameObject go_sub = Instantiate(Content_item, this.Content_parent, false);
                                    go_sub.name = __index + string.Empty;
                                    go_sub.SetActive(true);

                                    RawImage go_image = go_sub.GetComponent<RawImage>();
                                    go_image.texture = texture;
                                    if (!__selectHighlight)
                                    {
                                        // The highlight goes onto this powdery cell when
                                        // m_Powdery_selectIndex equals its index.
                                        if (MainManager.Instance.m_Powdery_selectIndex == __index)
                                        {
                                            this.Body_selectHighlight.SetParent(go_sub.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                        else if (MainManager.Instance.m_Powdery_selectIndex == -1 && !__selectHighlight)
                                        {
                                            this.Body_selectHighlight.SetParent(go_hide.transform);
                                            this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                            __selectHighlight = true;
                                        }
                                    }

                                    Button _button = go_sub.GetComponent<Button>();
                                    _button.onClick.RemoveAllListeners();
                                    _button.onClick.AddListener(() =>
                                    {
                                        this.Body_selectHighlight.SetParent(_button.transform);
                                        this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                                        // Writes into m_Powdery_selectIndex, then applies
                                        // powderyManager.Body[__index].target_path through
                                        // LoadMakeUp.
                                        int.TryParse(_button.name, out MainManager.Instance.m_Powdery_selectIndex);
                                        MainManager.Instance.Unity2Native.LoadMakeUp(MainManager.Instance.powderyManager.Body[__index].target_path);
                                    });
                                }
                            });
                        }
                    }
                }
                // The powdery hide click stores -1 and calls powderyManager.Revoke.
                _button_hide.onClick.AddListener(() =>
                {
                    this.Body_selectHighlight.SetParent(_button_hide.transform);
                    this.Body_selectHighlight.anchoredPosition3D = Vector3.zero;
                    MainManager.Instance.m_Powdery_selectIndex = -1;
                    MainManager.Instance.powderyManager.Revoke();
                });
                // Any other type leaves the panel with only the hide cell, which has no listener.
                break;
        }
    }

    /// <summary>
    /// 关闭程序
    /// </summary>
    public void ApplicationQuit()
    {
        // Only shows the confirmation panel. The application quits only through Quit_OK.
        this.QuitPanel.SetActive(true);
    }

    /// <summary>
    /// Confirmation panel shown by ApplicationQuit and hidden again by both Quit_OK and
    /// Quit_Cancle.
    /// </summary>
    public GameObject QuitPanel;

    // 确定关闭程序
    public void Quit_OK()
    {
        // The panel is hidden before Application.Quit. In the Unity editor Application.Quit has no
        // effect, so there the only visible result is the panel closing.
        this.QuitPanel.SetActive(false);
        Application.Quit();
    }

    //取消关闭程序
    public void Quit_Cancle()
    {
        // Cancelling only hides the panel. No makeup or selection state is touched.
        this.QuitPanel.SetActive(false);
    }

}
