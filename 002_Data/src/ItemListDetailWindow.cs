/*
 * Builds a small list window. The first name goes into the header label, and each further name
 * gets a row instantiated under the grid. Start lays out the grid and sizes the background to fit,
 * and Update keeps the window pinned to the target.
 */
using Model;
using UnityEngine;

public class ItemListDetailWindow : BaseUI {
    [SerializeField] Prefab itemPrefab = null;
    [SerializeField] UISprite background = null;
    [SerializeField] UILabel itemLable = null;
    [SerializeField] UIGrid grid = null;

    Transform target = null;
    bool isBottomPivot = false;

    [TooltipAttribute("ウィンドウの縦の長さの下部分の調整値")]
    [SerializeField] int backgroundOffset = 9;

    /// <summary>
    /// Rows are added here and measured in Start, so this must run before Start for the height to
    /// include them. An empty array leaves the header text unchanged.
    /// </summary>
    public void Initialize(Transform target, bool isBottomPivot, params string[] itemNames) {
        this.target = target;
        this.isBottomPivot = isBottomPivot;

        for (var i = 0; i < itemNames.Length; ++i) {
            if (i == 0) {
                this.itemLable.text = itemNames[i];
                continue;
            }

            var widget = this.itemPrefab.InstantiateTo<UIWidget>(this.grid.transform);
            widget.gameObject.GetComponentInChildren<UILabel>().text = itemNames[i];
        }
    }

    void Start() {
        this.grid.Reposition();

        var bounds = NGUIMath.CalculateRelativeWidgetBounds(this.background.transform);
        // The height is the rounded measured height plus backgroundOffset; for example, 120.4
        // measured gives 120 + 9 = 129.
        this.background.height = (int)Mathf.Round(bounds.size.y) + backgroundOffset;

        ApplyPosition();
    }

    void ApplyPosition() {
        if (target == null) {
            return;
        }

        Vector3 pos = this.background.transform.parent.InverseTransformPoint(target.position);
        // With a bottom pivot, the window is raised by its own height.
        if (isBottomPivot) {
            pos.y += this.background.height;
        }
        this.background.transform.localPosition = pos;
    }

    void Update() {
        ApplyPosition();
    }
}
