/* Stand-in for TextMeshPro (TMPro): TMP_Text with a plain layout (ForceMeshUpdate gives every visible character one
   quad of 4 vertices on a fixed-advance grid inside the RectTransform, rich-text tags are parsed and not shown,
   <link="id"> spans are recorded in textInfo.linkInfo, textBounds covers the visible quads, UpdateVertexData pushes
   the edited vertices/colours into the mesh), TextMeshProUGUI, TMP_InputField and the text info
   structs. */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index, lineNumber, vertexIndex, materialReferenceIndex;
        public bool isVisible;
        public float pointSize, baseLine, ascender, descender;
        public Vector3 bottomLeft, topLeft, topRight, bottomRight;
        public Color32 color;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int linkTextfirstCharacterIndex, linkTextLength;
        internal string linkId;
        public string GetLinkID() => linkId ?? "";
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount, linkCount, lineCount;
        public TMP_CharacterInfo[] characterInfo = Array.Empty<TMP_CharacterInfo>();
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = Array.Empty<Vector3>(), colors32 = Array.Empty<Color32>() } };
        public TMP_LinkInfo[] linkInfo = Array.Empty<TMP_LinkInfo>();
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        protected string m_text = "";
        protected float m_fontSize = 36f;
        [NonSerialized] TMP_TextInfo m_textInfo;
        [NonSerialized] Bounds m_bounds;
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        /// <summary>
        /// Stored only and never read, so the text keeps its set size, unlike TextMeshPro, which
        /// with auto-sizing on shrinks or grows the font to fit the rect.
        /// </summary>
        public bool enableAutoSizing { get; set; }
        public bool richText { get; set; } = true;
        public TMP_TextInfo textInfo => m_textInfo ??= new TMP_TextInfo(this);
        public Bounds textBounds => m_bounds;
        public Mesh mesh => textInfo.meshInfo[0].mesh;

        public void ForceMeshUpdate() => ForceMeshUpdate(false, false);
        public virtual void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing = false)
        {
            if (!ignoreActiveState && !gameObject.activeInHierarchy) return;
            Layout();
            UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        }
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
            foreach (TMP_MeshInfo m in textInfo.meshInfo)
            {
                if (m.mesh == null) continue;
                // Only the Vertices and Colors32 flags are applied here; the UV flags have no
                // effect, whereas TextMeshPro also copies the UV channels into the mesh.
                if ((flags & TMP_VertexDataUpdateFlags.Vertices) != 0) m.mesh.vertices = m.vertices;
                if ((flags & TMP_VertexDataUpdateFlags.Colors32) != 0) m.mesh.colors32 = m.colors32;
            }
        }

        /// <summary>
        /// Tags missing from this set, such as sprite or br, stay in the text as literal
        /// characters, while TextMeshPro renders a sprite or a line break for them.
        /// </summary>
        static readonly HashSet<string> tags = new HashSet<string> { "b", "i", "u", "s", "color", "size", "voffset", "link", "cspace",
            "alpha", "sup", "sub", "mark", "font", "style", "align", "nobr", "lowercase", "uppercase", "smallcaps", "mspace", "indent" };

        // Parses "<name=value ...>" or "</name>" at s[i]; only known tag names (and "#rrggbb" colours) count as tags.
        static bool Tag(string s, int i, out int end, out string name, out string value, out bool closing)
        {
            end = s.IndexOf('>', i);
            name = value = null;
            closing = i + 1 < s.Length && s[i + 1] == '/';
            if (end < 0) return false;
            string body = s.Substring(i + (closing ? 2 : 1), end - i - (closing ? 2 : 1));
            int eq = body.IndexOf('='), sp = body.IndexOf(' ');
            int cut = eq >= 0 && (sp < 0 || eq < sp) ? eq : sp;
            name = (cut >= 0 ? body.Substring(0, cut) : body).ToLowerInvariant();
            if (name.StartsWith("#")) return !closing; // <#rrggbb> colour
            if (eq >= 0 && eq == cut)
            {
                value = body.Substring(eq + 1);
                int space = value.StartsWith("\"") ? -1 : value.IndexOf(' ');
                if (space >= 0) value = value.Substring(0, space);
                if (value.Length >= 2 && value[0] == '"') { int q = value.IndexOf('"', 1); value = value.Substring(1, (q > 0 ? q : value.Length) - 1); }
            }
            return tags.Contains(name);
        }
        static float Units(string v, float em, float current)
        {
            if (string.IsNullOrEmpty(v)) return current;
            bool rel = v[0] == '+' || v[0] == '-';
            string n = v.TrimEnd('%').Replace("em", "").Replace("px", "");
            if (!float.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return current;
            if (v.EndsWith("%")) return em * f / 100f;
            if (v.EndsWith("em")) return em * f;
            return rel ? current + f : f;
        }
        // Fixed-advance layout from the rect's top-left: each character advances 0.55 em, lines step down
        // 1.2 × fontSize, the glyph box spans descender (-0.2 em) to ascender (+0.8 em); size and voffset apply.
        void Layout()
        {
            string s = m_text ?? "";
            var chars = new List<TMP_CharacterInfo>();
            var links = new List<TMP_LinkInfo>();
            var verts = new List<Vector3>();
            var cols = new List<Color32>();
            var sizes = new Stack<float>();
            Rect r = rectTransform != null ? rectTransform.rect : default;
            float size = m_fontSize, voffset = 0f, x = r.xMin, baseline = r.yMax - m_fontSize * 0.8f;
            Color32 color = this.color;
            int line = 0;
            TMP_LinkInfo link = default;
            int linkOpen = -1;
            bool any = false;
            Vector3 min = default, max = default;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '<' && richText && Tag(s, i, out int end, out string name, out string value, out bool closing))
                {
                    i = end;
                    // Only size, voffset and link change the layout; other recognised tags such as
                    // color, b or align are dropped without effect, unlike TextMeshPro, where they
                    // change colour, style and alignment.
                    switch (name)
                    {
                        case "size": if (closing) size = sizes.Count > 0 ? sizes.Pop() : m_fontSize; else { sizes.Push(size); size = Units(value, m_fontSize, size); } break;
                        case "voffset": voffset = closing ? 0f : Units(value, size, 0f); break;
                        case "link":
                            if (!closing)
                            {
                                link = new TMP_LinkInfo { textComponent = this, linkId = value ?? "", linkTextfirstCharacterIndex = chars.Count };
                                linkOpen = chars.Count;
                            }
                            else if (linkOpen >= 0) { link.linkTextLength = chars.Count - linkOpen; links.Add(link); linkOpen = -1; }
                            break;
                    }
                    continue;
                }
                float adv = ch == '\n' ? 0f : 0.55f * size;
                var ci = new TMP_CharacterInfo
                {
                    character = ch, index = i, lineNumber = line, pointSize = size, baseLine = baseline + voffset,
                    ascender = baseline + voffset + size * 0.8f, descender = baseline + voffset - size * 0.2f, color = color,
                    isVisible = !char.IsWhiteSpace(ch) && !char.IsControl(ch),
                };
                ci.bottomLeft = new Vector3(x, ci.descender, 0f); ci.topLeft = new Vector3(x, ci.ascender, 0f);
                ci.topRight = new Vector3(x + adv, ci.ascender, 0f); ci.bottomRight = new Vector3(x + adv, ci.descender, 0f);
                if (ci.isVisible)
                {
                    ci.vertexIndex = verts.Count;
                    verts.Add(ci.bottomLeft); verts.Add(ci.topLeft); verts.Add(ci.topRight); verts.Add(ci.bottomRight);
                    for (int k = 0; k < 4; k++) cols.Add(color);
                    if (!any) { min = ci.bottomLeft; max = ci.topRight; any = true; }
                    min = new Vector3(Math.Min(min.x, ci.bottomLeft.x), Math.Min(min.y, ci.bottomLeft.y), 0f);
                    max = new Vector3(Math.Max(max.x, ci.topRight.x), Math.Max(max.y, ci.topRight.y), 0f);
                }
                // Lines break only at '\n': text never wraps at the rect's width and stays
                // left-aligned, unlike TextMeshPro with word wrapping on.
                if (ch == '\n') { line++; x = r.xMin; baseline -= m_fontSize * 1.2f; } else x += adv;
                chars.Add(ci);
            }
            if (linkOpen >= 0) { link.linkTextLength = chars.Count - linkOpen; links.Add(link); }

            TMP_TextInfo info = textInfo;
            info.characterCount = chars.Count;
            info.characterInfo = chars.ToArray();
            info.lineCount = chars.Count > 0 ? line + 1 : 0;
            info.linkCount = links.Count;
            info.linkInfo = links.ToArray();
            Mesh mesh = info.meshInfo.Length > 0 && info.meshInfo[0].mesh != null ? info.meshInfo[0].mesh : new Mesh();
            info.meshInfo = new[] { new TMP_MeshInfo { mesh = mesh, vertexCount = verts.Count, vertices = verts.ToArray(), colors32 = cols.ToArray() } };
            m_bounds = default;
            if (any) m_bounds.SetMinMax(min, max);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TMP_InputField : Selectable
    {
        TMP_Text m_TextComponent;
        string m_Text = "";
        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        // Setting the text shows it on the text component.
        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                if (m_TextComponent != null) m_TextComponent.text = m_Text;
            }
        }
        /// <summary>
        /// The value is discarded, while TMP_InputField moves its caret there.
        /// </summary>
        public int caretPosition { set { } }
    }
}
