/*
 * Wraps a raw costume color record; its image path, padded to two digits ("3" becomes "03"), forms
 * the color part of costume thumbnail names.
 */
using UnityEngine;

namespace Model
{
	public class MstCostumeColor : IIdentifiedModel
	{
		private Data.MstCostumeColor data;

		public MstCostumeColor(Data.MstCostumeColor data)
		{
			this.data = data;
		}
		
		public int Id { get { return this.data.id; } }
		public string ResourcePath { get { return this.data.imagePath; } }
		public string ResourcePrefix { get { return System.String.Format("{0:00}", int.Parse(this.data.imagePath)); } }
	}
}
