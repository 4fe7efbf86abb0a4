// Stand-in for the game's LitJson extension (not in LitJson's package): lets LitJson write and read
// UnityEngine.Vector3 as {"x":..,"y":..,"z":..}.
using UnityEngine;

namespace LitJson
{
	public static class JsonExtend
	{
		public static void AddExtentds()
		{
			JsonMapper.RegisterExporter<Vector3>((v, w) =>
			{
				w.WriteObjectStart();
				w.WritePropertyName("x"); w.Write((double)v.x);
				w.WritePropertyName("y"); w.Write((double)v.y);
				w.WritePropertyName("z"); w.Write((double)v.z);
				w.WriteObjectEnd();
			});
			// LitJson reads numbers as double, int or long; Vector3's fields are float.
			JsonMapper.RegisterImporter<double, float>(d => (float)d);
			JsonMapper.RegisterImporter<int, float>(i => i);
			JsonMapper.RegisterImporter<long, float>(l => l);
		}
	}
}
