/*
 * Draws a padded background quad behind each line of a UI Text, either assigned or found among the
 * children, sized from the glyph vertices of the text generator. Setup finds the Text and
 * registers a callback so that every text vertex rebuild also marks this graphic dirty. Update
 * polls the text string and position for changes that the callback does not report. OnPopulateMesh
 * measures each line's glyph bounds and pads them. It can then widen lines to a shared left or
 * right edge, stretch them to meet their neighbours, give them a uniform height, or merge all
 * lines into one rectangle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBackgroundedText : MaskableGraphic {
    [SerializeField]
    private Vector4 padding = new Vector4(10, 10, 10, 10);
    [SerializeField]
    private Text textElement;
    [SerializeField]
    private bool multilineAlignLeft = true;
    [SerializeField]
    private bool multilineAlignRight = false;
    [SerializeField]
    private bool multilineFillHeight = false;
    [SerializeField]
    private bool multilineUniformHeight = true;
    [SerializeField]
    private bool multilineSingleRect = false;
    [SerializeField]
    private Texture bgTexture;

    /// <summary>
    /// Values from the previous Update, compared each frame to detect a change of text or position.
    /// </summary>
    private string lastText = string.Empty;
    private Vector3 lastTextPos = Vector3.zero;

    [SerializeField]
    private UnityEngine.Events.UnityAction rebuildAction;

    /// <summary>
    /// Falls back from bgTexture to the material's texture, then to the shared white texture, so
    /// the quads always have a texture to sample.
    /// </summary>
    public override Texture mainTexture {
        get {
            if (bgTexture == null) {
                if (material != null && material.mainTexture != null) {
                    return material.mainTexture;
                }
                return s_WhiteTexture;
            }
            return bgTexture;
        }
    }

    protected override void OnDestroy() {
        // Unregister events
        if (textElement != null) {
            textElement.UnregisterDirtyVerticesCallback(rebuildAction);
        }
    }

    protected override void Awake() {
        base.Awake();
        Setup();
    }
    protected override void Start() {
        base.Start();
        Setup();
    }

    /// <summary>
    /// Runs from both Awake and Start, and again from Update or OnPopulateMesh while no Text is
    /// found.
    /// </summary>
    private void Setup() {
        // Create the UI vertex rebuild action
        if (textElement == null) {
            textElement = GetComponentInChildren<Text>();
        }
        if (rebuildAction == null) {
            rebuildAction = () => {
                SetVerticesDirty();
            };
        }
        // Unregistering before registering keeps repeated Setup calls from adding the callback
        // more than once.
        if (textElement != null) {
            // Register rebuild callback
            textElement.UnregisterDirtyVerticesCallback(rebuildAction);
            textElement.RegisterDirtyVerticesCallback(rebuildAction);
        }
    }

    private void Update() {
        if (textElement == null) {
            Setup();
        }
        if (textElement == null) {
            return;
        }
        // A change of the Text's local position is polled here alongside the string, so moving the
        // text also rebuilds the background.
        if (!lastText.Equals(textElement.text) || lastTextPos != textElement.rectTransform.localPosition) {
            SetVerticesDirty();
        }
        if (textElement != null) {
            lastText = textElement.text;
            lastTextPos = textElement.rectTransform.localPosition;
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh) {
        vh.Clear();

        // Outside play mode, Setup runs again on every mesh rebuild, which re-resolves textElement
        // and re-registers the callback.
        if (textElement == null || !Application.isPlaying) {
            Setup();
        }
        if (textElement == null || textElement.text.Length <= 0) {
            return;
        }

        // When the Text's cached generator holds no vertices, a fresh generator is populated with
        // the Text's own settings and rect size, so line and glyph data exist.
        TextGenerator result = textElement.cachedTextGenerator;
        var verts = result.verts;
        if (verts.Count <= 0) {
            result = new TextGenerator();
            result.Populate(textElement.text, textElement.GetGenerationSettings(textElement.rectTransform.rect.size));
            verts = result.verts;
        }

        Vector3 pos = textElement.rectTransform.anchoredPosition;
        // Generator positions are in pixels; multiplying by 1 / pixelsPerUnit converts them to the
        // Text's local units.
        var unitsPerPixel = 1 / textElement.pixelsPerUnit;
        var lineCount = result.lines.Count;
        var lineVerts = new UIVertex[lineCount, 4];
        var lineCenters = new float[lineCount];
        float minX = 0, minY = 0, maxX = 0, maxY = 0;
        float maxHeight = 0;
        var singleRect = multilineSingleRect && multilineAlignLeft && multilineAlignRight && multilineFillHeight;
        for (int i = 0; i < result.lines.Count; i++) {
            // Each character owns four consecutive vertices, so a line's first vertex index is the
            // index of its first character times four.
            var startCharIdx = result.lines[i].startCharIdx * 4;
            int lastCharIdx = 0;
            if (i < result.lines.Count - 1) {
                var endCharIdx = result.lines[i + 1].startCharIdx;
                lastCharIdx = (endCharIdx - 1) * 4 - 1; // -1 so that trailing whitespaces are left out
            } else {
                lastCharIdx = verts.Count - 5; // -5 so that any non-character stuff is left out
            }
            // The bounds start at the line's first vertex and are widened over the rest of that
            // line's vertices.
            var lineMinX = verts[startCharIdx].position.x * unitsPerPixel;
            var lineMaxX = verts[startCharIdx].position.x * unitsPerPixel;
            var lineMinY = verts[startCharIdx].position.y * unitsPerPixel;
            var lineMaxY = verts[startCharIdx].position.y * unitsPerPixel;
            for (int j = startCharIdx + 1; j < lastCharIdx; j++) {
                lineMinX = Mathf.Min(lineMinX, verts[j].position.x * unitsPerPixel);
                lineMaxX = Mathf.Max(lineMaxX, verts[j].position.x * unitsPerPixel);
                lineMinY = Mathf.Min(lineMinY, verts[j].position.y * unitsPerPixel);
                lineMaxY = Mathf.Max(lineMaxY, verts[j].position.y * unitsPerPixel);
            }

            var topLeft = new Vector3(lineMinX, lineMaxY, 0);
            var topRight = new Vector3(lineMaxX, lineMaxY, 0);
            var botRight = new Vector3(lineMaxX, lineMinY, 0);
            var botLeft = new Vector3(lineMinX, lineMinY, 0);
            // The corners are pushed outward by the padding, and each line quad maps the whole
            // texture from UV (0,0) to (1,1).
            var vTopLeft = CreateVertex(topLeft + new Vector3(-padding.x, padding.z, 0), new Vector2(0, 1));
            var vTopRight = CreateVertex(topRight + new Vector3(padding.y, padding.z, 0), new Vector2(1, 1));
            var vBotRight = CreateVertex(botRight + new Vector3(padding.y, -padding.w, 0), new Vector2(1, 0));
            var vBotLeft = CreateVertex(botLeft + new Vector3(-padding.x, -padding.w, 0), new Vector2(0, 0));
            lineVerts[i, 0] = vTopLeft;
            lineVerts[i, 1] = vTopRight;
            lineVerts[i, 2] = vBotRight;
            lineVerts[i, 3] = vBotLeft;

            // minX, maxX, minY and maxY gather the padded bounds over all lines; the left and
            // right alignment and the single rectangle use them.
            if (i == 0) {
                minX = vTopLeft.position.x;
                maxX = vTopRight.position.x;
                minY = vBotRight.position.y;
                maxY = vTopLeft.position.y;
            } else {
                minX = Mathf.Min(minX, vTopLeft.position.x);
                maxX = Mathf.Max(maxX, vTopRight.position.x);
                minY = Mathf.Min(minY, vBotRight.position.y);
                maxY = Mathf.Max(maxY, vTopLeft.position.y);
            }
            // maxHeight is the height of the tallest padded line, and every line gets this height
            // in uniform-height mode.
            maxHeight = Mathf.Max(maxHeight, lineMaxY + padding.z - (lineMinY - padding.w));
            // Stores the vertical centre of each line.
            lineCenters[i] = lineMinY + (lineMaxY - lineMinY) * 0.5f;
        }

        if (singleRect) {
            // Draws one quad over the padded bounds of all lines, shifted by the Text's anchored
            // position.
            var topLeft = CreateVertex(new Vector2(minX, maxY) + (Vector2)pos, new Vector2(0, 1));
            var topRight = CreateVertex(new Vector2(maxX, maxY) + (Vector2)pos, new Vector2(1, 1));
            var botRight = CreateVertex(new Vector2(maxX, minY) + (Vector2)pos, new Vector2(1, 0));
            var botLeft = CreateVertex(new Vector2(minX, minY) + (Vector2)pos, new Vector2(0, 0));
            vh.AddUIVertexQuad(new[] { topLeft, topRight, botRight, botLeft });
        } else {
            var length = lineVerts.GetLength(0);
            for (int i = 0; i < length; i++) {

                // Alignment overrides only the x of the matching corners, so a line keeps its own
                // height unless a height mode changes it.
                if (multilineAlignLeft) {
                    lineVerts[i, 0].position.x = minX;
                    lineVerts[i, 3].position.x = minX;
                }
                if (multilineAlignRight) {
                    lineVerts[i, 1].position.x = maxX;
                    lineVerts[i, 2].position.x = maxX;
                }

                if (multilineFillHeight) {
                    if (i < length - 1) {
                        var delta = Mathf.Abs(lineCenters[i + 1] - lineCenters[i]);
                        var bottom = lineCenters[i] - delta * 0.5f;
                        lineVerts[i, 2].position.y = bottom;
                        lineVerts[i, 3].position.y = bottom;
                    }
                    if (i > 0) {
                        var delta = Mathf.Abs(lineCenters[i] - lineCenters[i - 1]);
                        var top = lineCenters[i] + delta * 0.5f;
                        lineVerts[i, 0].position.y = top;
                        lineVerts[i, 1].position.y = top;
                    }
                } else if (multilineUniformHeight) {
                    // Each line gets the height maxHeight, centred on the vertical centre of its
                    // unpadded bounds.
                    var top = lineCenters[i] + maxHeight * 0.5f;
                    var bottom = lineCenters[i] - maxHeight * 0.5f;
                    lineVerts[i, 0].position.y = top;
                    lineVerts[i, 1].position.y = top;
                    lineVerts[i, 2].position.y = bottom;
                    lineVerts[i, 3].position.y = bottom;
                }

                // Glyph positions are relative to the Text's own rect, so the Text's
                // anchoredPosition is added to place each quad.
                lineVerts[i, 0].position += pos;
                lineVerts[i, 1].position += pos;
                lineVerts[i, 2].position += pos;
                lineVerts[i, 3].position += pos;

                vh.AddUIVertexQuad(new[] { lineVerts[i, 0], lineVerts[i, 1], lineVerts[i, 2], lineVerts[i, 3] });
            }
        }
    }

    // Create a single vertex based on a position + UV and the style of the script owner
    private UIVertex CreateVertex(Vector2 pos, Vector2 uv) {
        var vert = UIVertex.simpleVert;
        vert.position = pos;
        vert.uv0 = uv;
        // Graphic.color tints the background quads.
        vert.color = color;
        return vert;
    }
}
