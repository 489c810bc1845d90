// Stand-in for UnityEngine's math types: Rect.
namespace UnityEngine
{
	public struct Rect
	{
		float m_x, m_y, m_w, m_h;

		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
		public Rect(Vector2 position, Vector2 size) { m_x = position.x; m_y = position.y; m_w = size.x; m_h = size.y; }

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_w; } set { m_w = value; } }
		public float height { get { return m_h; } set { m_h = value; } }
		public Vector2 position { get { return new Vector2(m_x, m_y); } set { m_x = value.x; m_y = value.y; } }
		public Vector2 size { get { return new Vector2(m_w, m_h); } set { m_w = value.x; m_h = value.y; } }
		public Vector2 center { get { return new Vector2(m_x + m_w / 2f, m_y + m_h / 2f); } set { m_x = value.x - m_w / 2f; m_y = value.y - m_h / 2f; } }
		public float xMin { get { return m_x; } set { float xm = xMax; m_x = value; m_w = xm - m_x; } }
		public float yMin { get { return m_y; } set { float ym = yMax; m_y = value; m_h = ym - m_y; } }
		public float xMax { get { return m_x + m_w; } set { m_w = value - m_x; } }
		public float yMax { get { return m_y + m_h; } set { m_h = value - m_y; } }

		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains(Vector3 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
	}
}
