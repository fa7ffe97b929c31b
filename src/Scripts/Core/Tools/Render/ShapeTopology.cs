/*
 * Builds index arrays for triangle meshes, three indices for each of `total` triangles.
 */
namespace Scripts.Core.Tools.Render
{
	public class ShapeTopology
	{
		/// <summary>
		/// Fan around vertex 0, which needs total + 2 vertices: total 2 gives [0,2,1, 0,3,2].
		/// </summary>
		public static int[] TringleFan(int total)
		{
			int[] array = new int[total * 3];
			for (int i = 0; i < total; i++)
			{
				array[3 * i] = 0;
				array[3 * i + 2] = 1 + i;
				array[3 * i + 1] = 2 + i;
			}
			return array;
		}

		public static int[] TringleStrip(int total)
		{
			int[] array = new int[total * 3];
			for (int i = 0; i < total; i++)
			{
				// Odd triangles swap their last two indices to keep the winding the same along the
				// strip: total 2 gives [0,1,2, 1,3,2].
				if (i % 2 == 0)
				{
					array[3 * i] = i;
					array[3 * i + 1] = i + 1;
					array[3 * i + 2] = i + 2;
				}
				else
				{
					array[3 * i] = i;
					array[3 * i + 1] = i + 2;
					array[3 * i + 2] = i + 1;
				}
			}
			return array;
		}
	}
}
