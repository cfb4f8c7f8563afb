// Stand-in for UnityEngine.Matrix4x4 (Unity engine): a plain column-major 4x4 value.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 cx = q * new Vector3(s.x, 0f, 0f);
			Vector3 cy = q * new Vector3(0f, s.y, 0f);
			Vector3 cz = q * new Vector3(0f, 0f, s.z);
			return new Matrix4x4 {
				m00 = cx.x, m10 = cx.y, m20 = cx.z,
				m01 = cy.x, m11 = cy.y, m21 = cy.z,
				m02 = cz.x, m12 = cz.y, m22 = cz.z,
				m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1f };
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					float s = 0f;
					for (int k = 0; k < 4; k++)
						s += a[i, k] * b[k, j];
					r[i, j] = s;
				}
			return r;
		}

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}
	}
}
