using UnityEngine;
using System;

/// <summary>
/// アトラスキャッシュに関する、深さとプライオリティを格納する構造体です。
/// </summary>
public struct AtlasCacheLevel
{
	#region Type
	/// <summary> 
	/// アトラスのキャッシュ深度を表す列挙型です。
	/// メモリにキープする場合と、メモリ、ディスクの両方にキープする場合があります。
	/// </summary>
	public enum Depth
	{
		NoCache,	//深度-キャッシュなし
		Memory,		//深度- メモリにキャッシュ
		MemoryAndDisk,//深度 -メモリとディクスに
	};
	/// <summary>
	/// プライオリティを表す列挙型です。
	/// プライマリーとセカンダリーの場合があります。
	/// </summary>
	public enum Priority
	{
		Secondary,		//二次
		Primary,		//一次
	}
	#endregion
	public Depth depth;	//アトラスキャッシュ深さ-メモリーまたはメモリ+ディスク
	public Priority priority;//優先度
}
