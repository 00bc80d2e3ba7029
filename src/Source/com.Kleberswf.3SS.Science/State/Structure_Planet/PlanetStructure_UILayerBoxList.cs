/*
 * Fills a vertical list of layer rows and matching line boxes for the body selected in the
 * planet-structure view. Each frame it fits that list between screen points projected from the 3D
 * body. UpdateLayers runs on enable, on a language change and on a body change. It returns shown
 * objects to pools, reads a localized topic per row index, and pairs each row with a structure
 * layer counted from the last array entry down. LateUpdate tracks mouse press and release to
 * detect a click on this rect. It projects the body's top and the outer edge of layer 0 into the
 * list's rect and sets the list's vertical offsets. It then shares the flexible height among rows
 * in proportion to layer weight, with layer 0 doubled.
 */
using DrariFen;
using DrariFen.SSS3;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlanetStructure_UILayerBoxList : MonoBehaviour
{
    public Transform boxesParent;
    public PlanetStructure_UILayerBox boxPrefab;

    public Transform lineBoxesParent;
    public PlanetStructure_UILineBox lineBoxPrefab;

    /// <summary>
    /// The pools hold inactive objects kept for reuse; the lists hold the ones currently shown.
    /// Objects move between them and are never destroyed here.
    /// </summary>
    List<PlanetStructure_UILayerBox> boxesPool = new List<PlanetStructure_UILayerBox>();
    List<PlanetStructure_UILayerBox> boxesList = new List<PlanetStructure_UILayerBox>();
    List<PlanetStructure_UILineBox> lineBoxesPool = new List<PlanetStructure_UILineBox>();
    List<PlanetStructure_UILineBox> lineBoxesList = new List<PlanetStructure_UILineBox>();

    private SolarBody body;
    private SC_PlanetStructure_Body structureBody;

    /// <summary>
    /// Sum of every layer's Weight for the current body. LateUpdate divides by it.
    /// </summary>
    float layersWeight;

    void OnEnable()
    {
        // Removing before adding keeps repeated enables from subscribing UpdateLayers twice.
        I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateLayers;
        I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateLayers;
        ControlSSS3.A.view_planetStructure.body.change -= UpdateLayers;
        ControlSSS3.A.view_planetStructure.body.change += UpdateLayers;

        UpdateLayers();
    }

    void OnDisable()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateLayers;
        ControlSSS3.A.view_planetStructure.body.change -= UpdateLayers;
    }

    /// <summary>
    /// Deactivates and renames every shown row and line box, then moves it to its pool.
    /// </summary>
    protected void Clear()
    {
        foreach (PlanetStructure_UILayerBox _box in boxesList)
        {
            _box.gameObject.SetActive(false);
            _box.name = "LayerBox[Empty]";
            boxesPool.Add(_box);
        }
        boxesList.Clear();

        foreach (PlanetStructure_UILineBox _box in lineBoxesList)
        {
            _box.gameObject.SetActive(false);
            _box.name = "LineBox[Empty]";
            lineBoxesPool.Add(_box);
        }
        lineBoxesList.Clear();
    }

    PlanetStructure_UILayerBox AddBox()
    {
        PlanetStructure_UILayerBox _box;

        // Reuses the first pooled box. Otherwise it instantiates one under boxesParent, and
        // passing false to SetParent keeps the prefab's local layout values.
        if (boxesPool.Count > 0)
        {
            _box = boxesPool[0];
            boxesPool.RemoveAt(0);
        }
        else
        {
            _box = Instantiate(boxPrefab);
            _box.transform.SetParent(boxesParent, false);
        }

        boxesList.Add(_box);
        _box.name = "LayerBox";

        // Moving the box to the end makes the layout group order match the order of AddBox calls,
        // including for reused boxes.
        _box.transform.SetAsLastSibling();        

        _box.gameObject.SetActive(true);

        return _box;
    }

    PlanetStructure_UILineBox AddLineBox()
    {
        PlanetStructure_UILineBox _box;

        if (lineBoxesPool.Count > 0)
        {
            _box = lineBoxesPool[0];
            lineBoxesPool.RemoveAt(0);
        }
        else
        {
            _box = Instantiate(lineBoxPrefab);
            _box.transform.SetParent(lineBoxesParent, false);
        }

        lineBoxesList.Add(_box);
        _box.name = "LineBox";

        _box.transform.SetAsLastSibling();

        _box.gameObject.SetActive(true);

        return _box;
    }

    public void UpdateLayers()
    {
        Clear();

        // With no body, or no structure for it, the list stays empty after Clear.
        body = ControlSSS3.A.view_planetStructure.body.v;

        if (body == null)
            return;

        structureBody = Control.A.planetStructure.GetStructureBody(body);

        if (structureBody == null)
            return;

        layersWeight = 0;
        for (int i = 0; i < structureBody.Layers.Length; i++)
        {
            layersWeight += structureBody.Layers[i].Weight;
        }

        // Zero offsets stretch the list over its full parent until LateUpdate fits it again.
        var _vertRt = boxesParent.GetComponent<RectTransform>();
        _vertRt.offsetMin = new Vector2(_vertRt.offsetMin.x, 0);
        _vertRt.offsetMax = new Vector2(_vertRt.offsetMax.x, 0);

        // At most 51 rows. The loop stops at the first index with no "/topic" translation or with
        // no matching layer.
        for (int i = 0; i <= 50; i++)
        {
            string _prefix = "enc_planet_structure/" + body.name.ToLower() + "/layers/array" + i;

            string _topic = string.Empty;
            if (!I2.Loc.LocalizationManager.TryGetTranslation(_prefix + "/topic", out _topic, true, 0, true, false)) 
                break;

            if(_topic != string.Empty && _topic.Length > 1)
            {
                // Capitalizes the first character; topics of length 0 or 1 are left unchanged.
                _topic = char.ToUpper(_topic[0]) + _topic.Substring(1);
            }

            string _topicSub = I2.Loc.LocalizationManager.GetTranslation(_prefix + "/topicSub", true, 0, true, false);

            // Rows run from the last layer down: with 4 layers, i=0 maps to index 3, i=3 to index
            // 0, and i=4 gives -1, which stops the loop.
            int _arrayIndex = (structureBody.Layers.Length - 1) - i;
            if (_arrayIndex < 0 || _arrayIndex >= structureBody.Layers.Length)
                break;

            SC_PlanetStructure_Layer _structureLayer = structureBody.Layers[_arrayIndex];
            if (_structureLayer == null)
                break;

            PlanetStructure_UILayerBox _layerBox = AddBox();
            _layerBox.structureLayerWeight = _structureLayer.Weight;
            _layerBox.structureLayerKey = _arrayIndex;
            _layerBox.name += "_" + _structureLayer.name;

            _layerBox.T_Name.text = _topic;
            _layerBox.T_Desc.text = _topicSub;

            PlanetStructure_UILineBox _lineBox = AddLineBox();
            _lineBox.name += "_" + _structureLayer.name;
            // Only the top row (i == 0) is marked first.
            _lineBox.SetFirst(i == 0);

            var _layoutElement = _lineBox.GetComponent<LayoutElement>();
            // Layer 0 counts double: with weights 2 and 3, index 0 gets flexibleHeight 4 and index
            // 1 gets 3.
            _layoutElement.flexibleHeight = _structureLayer.Weight * (_arrayIndex == 0 ? 2 : 1);
        }
    }

    bool pointerDown;
    bool clickPossible;
    Vector2 pointerDownPosition;
    bool hiddenOnClick;

    /// <summary>
    /// Converts the screen point to this rect's local space through the UI camera. It returns false
    /// if that conversion fails.
    /// </summary>
    bool IsPointerOver(Vector2 _pointerPosition)
    {
        RectTransform _rt = GetComponent<RectTransform>();
        Vector2 _localPointerPosition;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rt, _pointerPosition, Control.A.camera.Camera_UI, out _localPointerPosition))
        {
            return _rt.rect.Contains(_localPointerPosition);
        }

        return false;
    }

    void LateUpdate()
    {
        // Without a structure body and its camera there is nothing to project, so click tracking
        // and layout both stop.
        if (structureBody == null || structureBody.camera == null)
            return;


        Vector2 _currPointerPosition = Input.mousePosition;
        bool _pointerDown = Input.GetMouseButton(0);
        // On the press edge it records where the press began. A click can count only if the press
        // started over this rect.
        if(_pointerDown && !pointerDown)
        {
            pointerDownPosition = _currPointerPosition;
            clickPossible = IsPointerOver(_currPointerPosition);
        }
        // Moving more than 3 pixels from the press position cancels the click.
        if(clickPossible && Vector2.Distance(pointerDownPosition, _currPointerPosition) > 3)
        {
            clickPossible = false;
        }
        if (clickPossible && !_pointerDown && IsPointerOver(_currPointerPosition))
        {
            boxesParent.gameObject.SetActive(boxesParent.gameObject.activeSelf);



            clickPossible = false;
        }
        // Any release ends the click candidate, whether or not a click completed above.
        if(!_pointerDown)
        {
            clickPossible = false;
        }
        pointerDown = _pointerDown;



        Camera _camera = structureBody.camera;

        // Weight of layer 0, the layer that the loop above puts in the bottom row.
        float _s1 = structureBody.Layers[0].Weight;

        // The top point lies along the camera's up direction, as far from the centre as the world
        // length of one local up unit. The bottom point lies the other way, scaled by layer 0's
        // share of the total: for weights 1220 of 6327 that is about 0.193 of that length.
        Vector3 _wp1 = structureBody.transform.position + _camera.transform.up * Vector3.Distance(structureBody.transform.position, structureBody.transform.localToWorldMatrix.MultiplyPoint(Vector3.up * 1));
        Vector3 _wp2 = structureBody.transform.position + _camera.transform.up * -1 * Vector3.Distance(structureBody.transform.position, structureBody.transform.localToWorldMatrix.MultiplyPoint(Vector3.up * (_s1 / layersWeight)));


        Vector3 _sp1 = _camera.WorldToScreenPoint(_wp1);
        Vector3 _sp2 = _camera.WorldToScreenPoint(_wp2);


        // Offsets are reset before converting the points, so the rect height used below is the
        // full parent height.
        var _vertRt = boxesParent.GetComponent<RectTransform>();
        _vertRt.offsetMin = new Vector2(_vertRt.offsetMin.x, 0);
        _vertRt.offsetMax = new Vector2(_vertRt.offsetMax.x, 0);





        Vector2 _listBarTop;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_vertRt, _sp1, Control.A.camera.Camera_UI, out _listBarTop);

        Vector2 _listBarBottom;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_vertRt, _sp2, Control.A.camera.Camera_UI, out _listBarBottom);
        
        // Turns the local y values into a top offset (y - h/2) and a bottom offset (y + h/2),
        // which match the edge offsets for a centred pivot.
        float _verticalListBarTop = -_vertRt.rect.height / 2 + _listBarTop.y;
        float _verticalListBarBottom = _vertRt.rect.height / 2 + _listBarBottom.y;

        // The bottom offset is held at -25 or lower.
        if(_verticalListBarBottom > -25)
        {
            _verticalListBarBottom = -25;
        }





        // Space the rows need at minimum: every row's minHeight plus the spacing between
        // consecutive rows.
        float minHeightSum = 0;

        foreach (PlanetStructure_UILayerBox layerBox in boxesList)
        {
            minHeightSum += layerBox.GetComponent<LayoutElement>().minHeight;
        }

        // Add spacing between boxes
        minHeightSum += (boxesList.Count - 1) * boxesParent.GetComponent<VerticalLayoutGroup>().spacing;

        // If the span between the two offsets is shorter than minHeightSum, the top offset is
        // raised until the span equals it. It is still capped at 0 just below.
        if(_vertRt.rect.height + _verticalListBarTop - _verticalListBarBottom < minHeightSum)
        {
            _verticalListBarTop = minHeightSum - (_vertRt.rect.height - _verticalListBarBottom);
        }
        if(_verticalListBarTop > 0)
        {
            _verticalListBarTop = 0;
        }

        _vertRt.offsetMin = new Vector2(_vertRt.offsetMin.x, _verticalListBarBottom);
        _vertRt.offsetMax = new Vector2(_vertRt.offsetMax.x, _verticalListBarTop);



        // Denominator for the row shares: the total weight plus half of layer 0's weight.
        float _layersHeight = layersWeight + structureBody.Layers[0].Weight / 2;
        float _verticalListHeight = _vertRt.rect.height;

        

        foreach (var _box in boxesList)
        {
            var _layoutElement = _box.GetComponent<LayoutElement>();

            float _layerHeight = _box.structureLayerWeight * (_box.structureLayerKey == 0 ? 2 : 1);

            // Gives the row's share in pixels minus its minHeight, as a fraction of the list
            // height. For example, weight 300 of 1000 on a 500 px list with minHeight 40 gives
            // (150-40)/500 = 0.22.
            _layerHeight = ((_layerHeight / _layersHeight * _verticalListHeight) - _layoutElement.minHeight) / _verticalListHeight;

            // Rows whose minimum already exceeds their share get no flexible height instead of a
            // negative value.
            if (_layerHeight < 0)
                _layerHeight = 0;

            _layoutElement.flexibleHeight = _layerHeight;
        }
    }
}
