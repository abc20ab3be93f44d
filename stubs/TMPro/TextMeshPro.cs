// Stand-in for TextMesh Pro (the old API: TextMeshPro, TextMeshProFont, ShaderUtilities): a label that
// holds its text, color, font and materials. Its renderer is the MeshRenderer on the same object.
using System;
using UnityEngine;

namespace TMPro
{
	public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public class TextMeshProFont : UnityEngine.Object
	{
		public Material material = new Material((Shader)null);
	}

	public static class ShaderUtilities
	{
		public static readonly int ID_FaceColor = Shader.PropertyToID("_FaceColor");
		public static readonly int ID_FaceDilate = Shader.PropertyToID("_FaceDilate");
		public static readonly int ID_UnderlayColor = Shader.PropertyToID("_UnderlayColor");
		public static readonly int ID_UnderlayDilate = Shader.PropertyToID("_UnderlayDilate");
	}

	public class TextMeshPro : MonoBehaviour
	{
		public string text = "";
		public Color color = Color.white;
		public float fontSize = 36f;
		public float lineSpacing;
		public float characterSpacing;
		public bool enableWordWrapping;
		public TextAlignmentOptions alignment;
		[SerializeField] TextMeshProFont m_Font;
		[SerializeField] Material m_SharedMaterial;
		[NonSerialized] bool m_MaterialInstanced;

		public TextMeshProFont font
		{
			get { return m_Font; }
			set { m_Font = value; m_SharedMaterial = value != null ? value.material : null; m_MaterialInstanced = false; }
		}
		public Material fontSharedMaterial
		{
			get { if (m_SharedMaterial == null) m_SharedMaterial = new Material((Shader)null); return m_SharedMaterial; }
			set { m_SharedMaterial = value; }
		}
		public Material fontMaterial
		{
			get
			{
				if (!m_MaterialInstanced) { m_SharedMaterial = new Material(fontSharedMaterial); m_MaterialInstanced = true; }
				return m_SharedMaterial;
			}
			set { m_SharedMaterial = value; m_MaterialInstanced = true; }
		}
		/// <summary>Size of the text in local units: fontSize/2 a character, fontSize a line (no glyph metrics here).</summary>
		public Vector2 TextSize
		{
			get
			{
				string[] lines = (text ?? "").Split('\n');
				int longest = 0;
				foreach (string l in lines) longest = Math.Max(longest, l.Length);
				return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
			}
		}
		public Bounds bounds { get { return new Bounds(Vector3.zero, TextSize); } }
		public void ForceMeshUpdate() { }
		public void UpdateMeshPadding() { }
	}
}
