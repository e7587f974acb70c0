/*
 * One selectable button in the pyrotechnics grid: it keeps a prefab Id, shows that prefab's sprite
 * and a selection mark, and on click selects and spawns the prefab and switches the UI to the game
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIelement_pyrotechnics : MonoBehaviour
{
    public int Id { get; private set; }

    Button btn_select;

    [SerializeField] private Image _img_icon;
    [SerializeField] private Image _img_selected;

    public Image Image_selected => _img_selected;

    public Image Image_icon
    {
        get
        {
            // Falls back to the Image on this object when no icon image is assigned.
            if (_img_icon == null)
                _img_icon = GetComponent<Image>();
            return _img_icon;
        }
    }

    private void Start()
    {
        btn_select = GetComponent<Button>();
        btn_select.onClick.AddListener(OnClick);
    }

    public void SetId(int id)
    {
        Id = id;
    }

    public void SetSprite(Sprite sprite)
    {
        if (Image_icon == null)
            return;

        Image_icon.sprite = sprite;
    }

    public void Select(bool select)
    {
        _img_selected?.gameObject.SetActive(select);

        // Selecting also spawns the prefab, so UIController.UpdatePyroSelection spawns the one it
        // highlights.
        if(select)
            PyrotechnicsController.Instance?.SelectAndSpawnPref(Id);
    }

    public void OnClick()
    {
        PyrotechnicsController.Instance?.SelectAndSpawnPref(Id);
        UIController.Instance?.ToGame();
    }
}
