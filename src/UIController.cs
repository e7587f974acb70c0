/*
 * Drives the menu and game panels, the grid of pyrotechnics buttons, the day/night and camera-mode
 * toggle buttons and an interstitial ad. Start builds one UIelement_pyrotechnics per prefab from
 * PyrotechnicsController, ordered by GetPyroIdByPosInList, and opens on the menu. ToGame and
 * ToMenu switch panels and MainController.state, and use the ADS counter to decide when to load
 * and when to show the ad. Static events from PointerHandler and PyroSpawner are subscribed in
 * Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GoogleMobileAds.Api;

public class UIController : MonoBehaviour
{
    public static UIController Instance { get; private set; }
    List<UIelement_pyrotechnics> ui_pyroList = new List<UIelement_pyrotechnics>();

    [SerializeField] private UIelement_pyrotechnics ui_pyroPref;
    [SerializeField] private RectTransform pyroListParent;
    [SerializeField] private GameObject panel_game;
    [SerializeField] private GameObject panel_menu;
    [SerializeField] private Button btn_camModeView;
    [SerializeField] private Button btn_camModeObj;
    [SerializeField] private Button btn_skyboxToNight;
    [SerializeField] private Button btn_skyboxToDay;
    [SerializeField] private Button btn_selectedPyro;
    [SerializeField] private Image img_selectedPyro;
    [SerializeField] private int rows_pyroList = 3;
    [SerializeField] private int columns_pyroList = 2;
    /// <summary>
    /// Counter for the interstitial cycle; ToGame loads an ad only when it equals 2, and ToMenu
    /// shows one when it reaches 3.
    /// </summary>
    [SerializeField] private int ADS = 2;

    private const int _layoutButtonId = 1;
    private InterstitialAd interstitial;

    private void Awake()
    {
        Instance = this;
        PointerHandler.OnDown += CheckPointerDown;
        PyroSpawner.OnSpawnNewPyroObject += OnSpawnNewPyroObject;
    }

    private void OnDestroy()
    {
        // Clears the static only if it still points here, so a newer instance is not cleared.
        if (Instance == this)
            Instance = null;

        PointerHandler.OnDown -= CheckPointerDown;
        PyroSpawner.OnSpawnNewPyroObject -= OnSpawnNewPyroObject;
    }

    private void OnSpawnNewPyroObject(Pyrotechnics p)
    {
        SetCamObjectMode();
    }

    private void Start()
    {
        UpdatePyroList();
        EnablePanel_Game(false);
        EnablePanel_Menu(true);

        MobileAds.Initialize("YOUR_ADMOB_APP_ID");

        this.RequestInterstitialAds();
    }

    private void RequestInterstitialAds()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        this.interstitial = new InterstitialAd(adUnitId);
    }

    /// <summary>
    /// Maps a 1-based slot to a prefab Id within pages of rows×columns slots. Example with 3×2:
    /// slots 1–6 give Ids 1,3,5,2,4,6, and slots 7–12 give the same pattern plus 6. With 8
    /// prefabs the last page is not full, and slots 7 and 8 give Ids 7 and 8.
    /// </summary>
    private int GetPyroIdByPosInList(int pos, int count)
    {
        int pageSize = rows_pyroList * columns_pyroList;
        // Rounded up: 8 prefabs with 6 per page give 2 pages.
        int pageCount = count / pageSize;
        if (count % pageSize != 0)
            pageCount++;

        // A last page that is not full keeps the slot order, so every Id up to count gets a slot.
        if (count % pageSize != 0 && pos > pageSize * (pageCount - 1))
            return pos;

        // Page and slot within the page, both 1-based. Example with 6 per page: pos 9 gives page
        // 2, slot 3; pos 12 gives page 2, slot 6, since an exact multiple stays on its page.
        int page_idx = pos / pageSize;
        int pos_idx;

        if (pos > pageSize)
        {
            if (pos % pageSize != 0)
                page_idx++;
            pos_idx = pos - pageSize * (page_idx - 1);
        }
        else
        {
            page_idx = 1;
            pos_idx = pos;
        }

        // With 3×2, slots 1–3 give px 1–3 and py 1; slots 4, 5 and 6 give px 1, 2, 3 and py 2.
        int px = pos_idx > rows_pyroList ? pos_idx % rows_pyroList != 0 ? pos_idx % rows_pyroList : pos_idx / rows_pyroList + 1 : pos_idx;
        int py = pos_idx > rows_pyroList ? pos_idx % rows_pyroList != 0 ? pos_idx / rows_pyroList + 1 : pos_idx / rows_pyroList : 1;

        // px picks the column-sized group and py the place in it: slot 5 gives 2×(2−1)+2 = 4.
        int idx = px > 1 ? (columns_pyroList * (px - 1) + py) : py;

        return pageSize * (page_idx - 1) + idx;
    }

    public void UpdatePyroList()
    {
        foreach (var item in ui_pyroList)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        // Old elements are destroyed and the list replaced, so calling this again rebuilds the
        // grid instead of adding to it.
        ui_pyroList = new List<UIelement_pyrotechnics>();

        if (ui_pyroPref == null || pyroListParent == null)
            return;

        var pyroPrefList = PyrotechnicsController.Instance?.PyroPrefList;

        if (pyroPrefList == null)
            return;

        int id = 0;
        int pos = 0;
        for (int i = 0; i < pyroPrefList.Count; i++)
        {
            pos += 1;
            // Slots run from 1 to count; an Id with no matching prefab is skipped, so the grid can
            // have fewer buttons than prefabs.
            id = GetPyroIdByPosInList(pos, pyroPrefList.Count);

            Pyrotechnics p = PyrotechnicsController.Instance.GetPyroPrefById(id);

            if (p != null)
                ui_pyroList.Add(CreateUIElement_pyro(p.Id, p.Sprite));
        }
    }

    private UIelement_pyrotechnics CreateUIElement_pyro(int id, Sprite sprite)
    {
        var go = GameObject.Instantiate(ui_pyroPref.gameObject);
        go.transform.SetParent(pyroListParent, false);
        var ui_go = go.GetComponent<UIelement_pyrotechnics>();

        ui_go.SetId(id);
        ui_go.SetSprite(sprite);

        return ui_go;
    }

    public void UpdatePyroSelection()
    {
        PyrotechnicsController PyroContr = PyrotechnicsController.Instance;

        if (PyroContr == null)
            return;

        // With no selection the id is 0, which matches only an element with Id 0. Select(true) on
        // the matching element calls SelectAndSpawnPref, so this also spawns that prefab.
        int selectedPyroId = PyroContr.SelectedPyroPref == null ? 0 : PyroContr.SelectedPyroPref.Id;

        foreach (var item in ui_pyroList)
        {
            item.Select(item.Id == selectedPyroId);
        }

        if (PyroContr.SelectedPyroPref != null)
            img_selectedPyro.sprite = PyroContr.SelectedPyroPref.Sprite;
    }

    private void CheckPointerDown(PointerHandler pointer)
    {
        switch (pointer.ObjectId)
        {
            // A pointer with ObjectId 1 starts a layout for the selected prefab.
            case _layoutButtonId:
                PyrotechnicsController.Instance?.CreateLayout();
                break;
        }
    }

    private void EnablePanel_Game(bool enable)
    {
        panel_game.gameObject.SetActive(enable);
    }

    private void EnablePanel_Menu(bool enable)
    {
        panel_menu.gameObject.SetActive(enable);
    }

    public void ToMenu()
    {
        panel_game.gameObject.SetActive(false);
        panel_menu.gameObject.SetActive(true);
        MainController.state = GameState.InMenu;

        // Starting from 2: the first ToGame loads an ad, the next ToMenu takes the counter to 3,
        // resets it to 0 and shows the ad if it loaded; two more rounds bring the counter back to
        // 2, so an ad is shown on every third return to the menu.
        ADS += 1;
        if (ADS == 3)
        {
            ADS = 0;
            if (interstitial.IsLoaded())
            {
                // Interstitial available.
                interstitial.Show();
            }
        }
    }

    public void ToGame()
    {// btn.firework pressed
        panel_game.gameObject.SetActive(true);
        panel_menu.gameObject.SetActive(false);
        MainController.state = GameState.InGame;
      

        if (ADS==2)
        {
            AdRequest request = new AdRequest.Builder()
               .Build();
            this.interstitial.LoadAd(request);
        }        
    }

    public void ChangleSkyboxToDay()
    {
        btn_skyboxToDay.gameObject.SetActive(false);
        btn_skyboxToNight.gameObject.SetActive(true);
        // The day method hides its own button, shows the night one and turns the light on; the
        // night method mirrors this.
        MainController.Instance?.EnableLight(true);
    }

    public void ChangleSkyboxToNight()
    {
        btn_skyboxToDay.gameObject.SetActive(true);
        btn_skyboxToNight.gameObject.SetActive(false);
        MainController.Instance?.EnableLight(false);
    }

    public void SetCamViewMode()
    {
        btn_camModeView.gameObject.SetActive(false);
        btn_camModeObj.gameObject.SetActive(true);
        CamController.Instance?.SetMode(CameraMode.View);
    }

    public void SetCamObjectMode()
    {
        // Each camera-mode button is hidden while its mode is active, leaving only the button for
        // the other mode.
        btn_camModeView.gameObject.SetActive(true);
        btn_camModeObj.gameObject.SetActive(false);
        CamController.Instance?.SetMode(CameraMode.Object);
    }
}
