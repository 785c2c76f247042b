/*
 * Opens and closes UI panels. PathTools turns a panel type into a Resources-style prefab path, and
 * the last segment of that path serves as the panel's name. UIManager places the panel under the
 * canvas root, preferring a pooled instance, then a clone of a cached prefab, then a load through
 * the bundle loader. Start must run first, because it finds the camera and canvas root; before
 * that, both CreateView overloads do nothing. New panels get a loader id, are initialized with
 * OnCreateView and recorded by id, and RemoveView drops that record and either pools the object
 * under its name or releases its loader.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Nova;
using Nova.Manager;

/// <summary>
/// Static lookup from panel type to prefab path. Every path sits under UI/, and its file name is
/// also the key CreateView uses for pooling, caching and naming the object.
/// </summary>
public class PathTools
{
    /// <summary>
    /// 根据UIType得到UI所对应的预设路径
    /// </summary>
    /// <param name="uiType">UIType的类型</param>
    public static string GetPathByUIType(UI_Type_Enum uiType)
    {
        // Types with no case here return this empty string unchanged.
        string path = "";

        switch (uiType)
        {
            case UI_Type_Enum.E_Opening:
                path = "UI/prefab_ui_openingpanel";
                break;
            case UI_Type_Enum.E_Logo:
                path = "UI/prefab_ui_logopanel";
                break;
            case UI_Type_Enum.E_Loading:
                path = "UI/prefab_ui_loadingpanel";
                break;
            case UI_Type_Enum.E_Guide:
                path = "UI/prefab_ui_guidepanel";
                break;
            case UI_Type_Enum.E_Colony:
                path = "UI/prefab_ui_colonypanel";
                break;
            case UI_Type_Enum.E_Game:
                path = "UI/prefab_ui_gamepanel";
                break;
            case UI_Type_Enum.E_Hp:
                path = "UI/prefab_ui_hp";
                break;
            case UI_Type_Enum.E_Armor:
                path = "UI/prefab_ui_armor";
                break;
            case UI_Type_Enum.E_Room:
                path = "UI/prefab_ui_room";
                break;
            case UI_Type_Enum.E_Path:
                path = "UI/prefab_ui_path";
                break;
            case UI_Type_Enum.E_Artifact:
                path = "UI/prefab_ui_artifact";
                break;
            case UI_Type_Enum.E_Pause:
                path = "UI/prefab_ui_pausepanel";
                break;
            case UI_Type_Enum.E_Defeat:
                path = "UI/prefab_ui_defeatpanel";
                break;
            case UI_Type_Enum.E_Respawn:
                path = "UI/prefab_ui_respawnpanel";
                break;
            case UI_Type_Enum.E_Character:
                path = "UI/prefab_ui_characterpanel";
                break;
            case UI_Type_Enum.E_Talking:
                path = "UI/prefab_ui_talkingpanel";
                break;
            case UI_Type_Enum.E_SubView:
                path = "UI/prefab_ui_subpanel";
                break;
            case UI_Type_Enum.E_RoomReward:
                path = "UI/prefab_ui_roomrewardpanel";
                break;
            case UI_Type_Enum.E_Victory:
                path = "UI/prefab_ui_victorypanel";
                break;
            case UI_Type_Enum.E_ExtraArtifact:
                path = "UI/prefab_ui_extraartifactpanel";
                break;
            case UI_Type_Enum.E_ExtraProperty:
                path = "UI/prefab_ui_extrapropertypanel";
                break;
            case UI_Type_Enum.E_TemporaryArtifact:
                path = "UI/prefab_ui_temporaryartifactpanel";
                break;
            case UI_Type_Enum.E_TemporaryArtifactUpgrade:
                path = "UI/prefab_ui_temporaryartifactupgradepanel";
                break;
            case UI_Type_Enum.E_TemporaryWeapon:
                path = "UI/prefab_ui_temporaryweaponpanel";
                break;
            case UI_Type_Enum.E_TemporaryWeaponUpgrade:
                path = "UI/prefab_ui_temporaryweaponupgradepanel";
                break;
            case UI_Type_Enum.E_LuckyWheel:
                path = "UI/prefab_ui_luckywheelpanel";
                break;
            case UI_Type_Enum.E_LevelReward:
                path = "UI/prefab_ui_levelrewardpanel";
                break;
            case UI_Type_Enum.E_FreeKey:
                path = "UI/prefab_ui_freekeypanel";
                break;
            case UI_Type_Enum.E_Mode:
                path = "UI/prefab_ui_modepanel";
                break;
            case UI_Type_Enum.E_FreeSpaceEssence:
                path = "UI/prefab_ui_freespaceessencepanel";
                break;
            case UI_Type_Enum.E_Offline:
                path = "UI/prefab_ui_offlinepanel";
                break;
            case UI_Type_Enum.E_Online:
                path = "UI/prefab_ui_onlinepanel";
                break;
            case UI_Type_Enum.E_Wiki:
                path = "UI/prefab_ui_wikipanel";
                break;
            case UI_Type_Enum.E_WikiItem:
                path = "UI/prefab_ui_wiki";
                break;
            case UI_Type_Enum.E_FreeHp:
                path = "UI/prefab_ui_freehppanel";
                break;
            case UI_Type_Enum.E_Agreement:
                path = "UI/prefab_ui_agreementpanel";
                break;
            case UI_Type_Enum.E_VivoVip:
                path = "UI/prefab_ui_vivovippanel";
                break;
            case UI_Type_Enum.E_Skin:
                path = "UI/prefab_ui_skinpanel";
                break;
            case UI_Type_Enum.E_Card:
                path = "UI/prefab_ui_card";
                break;
            case UI_Type_Enum.E_Icon:
                path = "UI/prefab_ui_icon";
                break;
            case UI_Type_Enum.E_FreeCoin:
                path = "UI/prefab_ui_freecoinpanel";
                break;
            case UI_Type_Enum.E_ArtifactUpgrade:
                path = "UI/prefab_ui_artifactupgradepanel";
                break;
            case UI_Type_Enum.E_SkillUpgrade:
                path = "UI/prefab_ui_skillupgradepanel";
                break;
            case UI_Type_Enum.E_Skill:
                path = "UI/prefab_ui_skill";
                break;
            case UI_Type_Enum.E_Portal:
                path = "UI/prefab_ui_portalpanel";
                break;
            case UI_Type_Enum.E_PortalLevelSelect:
                path = "UI/prefab_ui_portallevelselectpanel";
                break;
        }

        return path;
    }
}

public class UIManager : Singleton<UIManager>
{
    public Map<string, BaseViewAction> BaseViewActionDic
    {
        get;
    } = new Map<string, BaseViewAction>();

    /// <summary>
    /// Resources path, without extension, of the UIDefine asset loaded in Start.
    /// </summary>
    const string _uiDataFileName = "Data/data_ui";
    UIViewActionRegister _uiViewActionRegister;

    public Camera UICamera
    {
        get;
        private set;
    }

    public Transform CanvasRoot
    {
        get;
        private set;
    }

    public UIDefine UIDefine
    {
        get;
        private set;
    }

    /// <summary>
    /// UIRoot, UICamera and CanvasRoot are found by exact object name, so they must exist in the
    /// loaded scene when this runs; otherwise the GetComponent or transform access throws.
    /// DontDestroyOnLoad keeps UIRoot alive across scene loads.
    /// </summary>
    public void Start()
    {
        GameObject.DontDestroyOnLoad(GameObject.Find("UIRoot"));
        UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
        CanvasRoot = GameObject.Find("CanvasRoot").transform;
        // Resources.Load returns null if the asset is missing or is not a UIDefine.
        UIDefine = Resources.Load<UIDefine>(_uiDataFileName);
    }

    /// <summary>
    /// The register is created on first access, and RegisterViewActions runs once at that point;
    /// later accesses return the same instance.
    /// </summary>
    public UIViewActionRegister UIViewActionRegister
    {
        get
        {
            if (_uiViewActionRegister == null)
            {
                _uiViewActionRegister = new UIViewActionRegister();
                _uiViewActionRegister.RegisterViewActions();
            }

            return _uiViewActionRegister;
        }
    }

    /// <summary>
    /// Open views keyed by loader id. A panel reused from the pool is not re-added here, because
    /// only the fresh-creation path calls RegisterUI.
    /// </summary>
    Map<int, BaseView> _views = new Map<int, BaseView>();

    public void RegisterUI(BaseView view)
    {
        _views.Add(view.LoaderId, view);
    }

    /// <summary>
    /// Prefab references keyed by object name. CacheView fills it after a bundle load, CreateView
    /// clones from it on later opens, and Clear empties it.
    /// </summary>
    Map<string, GameObject> _allViewPrefabPool = new Map<string, GameObject>();

    /// <summary>
    /// Adds the prefab unless an entry with its name already exists, and returns the cached entry.
    /// A null prefab or a missing CanvasRoot is logged and returns null.
    /// </summary>
    private GameObject CacheView(GameObject prefab)
    {
        if (CanvasRoot == null || prefab == null)
        {
            Debug.Log("_uiRootPanel or prefab is null");
            return null;
        }

        // A cached entry that now compares equal to null, meaning a destroyed Unity object, is
        // evicted so the new prefab can take its place.
        if (_allViewPrefabPool.ContainsKey(prefab.name) && _allViewPrefabPool[prefab.name] == null)
        {
            _allViewPrefabPool.Remove(prefab.name);
        }

        // An existing live entry is kept, and the passed prefab does not replace it.
        if (!_allViewPrefabPool.ContainsKey(prefab.name))
        {
            _allViewPrefabPool.Add(prefab.name, prefab);
        }

        return _allViewPrefabPool[prefab.name];
    }

    /// <summary>
    /// Returns the panel's BaseView as T through GetComponent, which gives null if the object has
    /// no T. It also returns null for E_Null, before Start, or when a bundle load yields no object
    /// or no cache entry.
    /// </summary>
    public T CreateView<T>(UI_Type_Enum uiType) where T : BaseView
    {
        if (uiType == UI_Type_Enum.E_Null)
        {
            return null;
        }

        if (CanvasRoot != null)
        {
            GameObject viewObj;
            BaseView view;
            // Example: E_Hp maps to UI/prefab_ui_hp, and splitting on '/' gives viewName
            // prefab_ui_hp. That name is the key for the loader pool, the prefab cache and the
            // object's name.
            string path = PathTools.GetPathByUIType(uiType);
            var strArr = path.Split('/');
            string viewName = strArr[strArr.Length - 1];
            int loaderId = 0;

            // First preference is an instance from the loader pool; loaderId is passed by ref so
            // Pop can supply the pooled instance's id.
            var loader = LoaderPoolManager.Get().Pop(viewName, ref loaderId);
            if (loader != null)
            {
                viewObj = loader.gameObject;
                if (!viewObj.activeInHierarchy)
                {
                    viewObj.SetActive(true);
                }

                // Passing false for worldPositionStays keeps the panel's local layout instead of
                // preserving its world position, and SetAsLastSibling draws it above the other
                // canvas children.
                viewObj.transform.SetParent(CanvasRoot, false);
                viewObj.transform.SetAsLastSibling();
                view = viewObj.GetComponent<BaseView>();
                // A reused panel is only reopened; it is not passed to OnCreateView or RegisterUI
                // again.
                view.OnReOpen();
            }
            else
            {
                if (_allViewPrefabPool.ContainsKey(viewName))
                {
                    // Second preference is to clone the cached prefab, and the clone gets a fresh
                    // id from the static counter. For example, an index of 7 gives loaderId 7 and
                    // leaves index at 8.
                    viewObj = GameObject.Instantiate(_allViewPrefabPool[viewName]);
                    loaderId = BundleLoadManager.index++;
                }
                else
                {
                    // Last resort is to load through the bundle manager, which also supplies the
                    // loader id.
                    LoadData data = BundleLoadManager.Get().Load(path, true);
                    viewObj = (GameObject)data.assets;
                    loaderId = data.loaderId;
                    // Caching runs before the null check; CacheView itself logs and returns when
                    // given a null object.
                    CacheView(viewObj);
                    if (viewObj == null)
                    {
                        Debug.LogError("Create ViewName : " + viewName + "is not exist in Hierarchy or Bundle, or Resources/UI !");
                        return null;
                    }

                    // The cache key is the loaded object's own name, which is only renamed to
                    // viewName below. If that name differs from viewName, this check fails and the
                    // method returns null.
                    if (!_allViewPrefabPool.ContainsKey(viewName))
                    {
                        Debug.LogError("_allViewPrefabPool not contain prefabName = " + viewName);
                        return null;
                    }
                }

                // Renaming to viewName matters because RemoveView pushes the object into the pool
                // under view.name, and Pop later looks it up by viewName.
                viewObj.name = viewName;
                if (!viewObj.activeInHierarchy)
                {
                    viewObj.SetActive(true);
                }

                viewObj.transform.SetParent(CanvasRoot, false);
                viewObj.transform.SetAsLastSibling();
                view = viewObj.GetComponent<BaseView>();
                if (view != null)
                {
                    // A new panel receives its loader id here and is recorded in the open-view
                    // map.
                    view.OnCreateView(loaderId);
                    RegisterUI(view);
                }
                else
                {
                    Debug.LogError("viewObj : '" + viewObj.name + "' not contain BaseView Script");
                }
            }

            return view.GetComponent<T>();
        }

        return null;
    }

    /// <summary>
    /// Uses the same three-step lookup as the generic overload, for callers that do not need the
    /// view returned.
    /// </summary>
    public void CreateView(UI_Type_Enum uiType)
    {
        if (uiType == UI_Type_Enum.E_Null)
        {
            return;
        }

        if (CanvasRoot != null)
        {
            GameObject viewObj;
            BaseView view;
            string path = PathTools.GetPathByUIType(uiType);
            var strArr = path.Split('/');
            string viewName = strArr[strArr.Length - 1];
            int loaderId = 0;

            var loader = LoaderPoolManager.Get().Pop(viewName, ref loaderId);
            if (loader != null)
            {
                viewObj = loader.gameObject;
                if (!viewObj.activeInHierarchy)
                {
                    viewObj.SetActive(true);
                }

                viewObj.transform.SetParent(CanvasRoot, false);
                viewObj.transform.SetAsLastSibling();
                view = viewObj.GetComponent<BaseView>();
                view.OnReOpen();
            }
            else
            {
                if (_allViewPrefabPool.ContainsKey(viewName))
                {
                    viewObj = GameObject.Instantiate(_allViewPrefabPool[viewName]);
                    loaderId = BundleLoadManager.index++;
                }
                else
                {
                    LoadData data = BundleLoadManager.Get().Load(path, true);
                    viewObj = (GameObject)data.assets;
                    loaderId = data.loaderId;
                    CacheView(viewObj);
                    if (viewObj == null)
                    {
                        Debug.LogError("Create ViewName : " + viewName + "is not exist in Hierarchy or Bundle, or Resources/UI !");
                    }

                    if (!_allViewPrefabPool.ContainsKey(viewName))
                    {
                        Debug.LogError("_allViewPrefabPool not contain prefabName = " + viewName);
                    }
                }

                viewObj.name = viewName;
                if (!viewObj.activeInHierarchy)
                {
                    viewObj.SetActive(true);
                }

                viewObj.transform.SetParent(CanvasRoot, false);
                viewObj.transform.SetAsLastSibling();
                view = viewObj.GetComponent<BaseView>();
                if (view != null)
                {
                    view.OnCreateView(loaderId);
                    RegisterUI(view);
                }
                else
                {
                    Debug.LogError("viewObj : '" + viewObj.name + "' not contain BaseView Script");
                }
            }
        }
    }

    /// <summary>
    /// Forgets the view's loader id. It then either parks the object in the loader pool under its
    /// name for a later CreateView to reuse, or releases its loader when isPushInPool is false. A
    /// null view is ignored.
    /// </summary>
    public void RemoveView(BaseView view, bool isPushInPool = true)
    {
        if (view != null)
        {
            _views.Remove(view.LoaderId);
            if (isPushInPool)
            {
                LoaderPoolManager.Get().Push(view.name, view.transform, view.LoaderId, EntityType.UI);
            }
            else
            {
                BundleLoadManager.Get().ReleaseLoader(view.LoaderId);
            }
        }
    }

    /// <summary>
    /// Empties only the prefab cache; open views and pooled instances are left untouched.
    /// </summary>
    public void Clear()
    {
        _allViewPrefabPool.Clear();
    }
}
