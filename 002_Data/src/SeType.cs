public enum SeType
{
	/// <summary>
	/// Silence plays no sound effect.
	/// </summary>
	Normal,  //ノーマル
	Silence, //サイレンス
}
