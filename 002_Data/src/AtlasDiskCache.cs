/*
 * Persists avatar atlases to the internal cache directory and reads them back, one tar archive per
 * atlas, named after its hash key. Saving encodes the texture as PNG and the rect dictionary as
 * ASCII JSON, then writes both entries through IODispatcher. Loading reads the archive, requires
 * both entries, rebuilds the texture and rects on the atlas passed in, and calls Build. A failure
 * on either path deletes the archive, so Exists reports false for that hash afterwards. The
 * directory at OldCacheDirectory is removed only through CreanUpOldCacheDirectory.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using ZaldeTia.UnityDataPath;
using UniRx;
using UniPromise;
using SybeVo;
using Newtonsoft.Json;
using System.Text;

public class AtlasDiskCache
{
	/// <summary>
	/// These are the entry names inside each archive. Save and load must agree on both, otherwise
	/// loading rejects and deletes the file.
	/// </summary>
	static readonly string textureNameTag = "texture.png";
	static readonly string rectNameTag = "rects.json";

	/// <summary>
	/// アトラスのキャッシュディレクトリ
	/// </summary>
	/// <value>The cache directory.</value>
	public static string CacheDirectory
	{
		get
		{
			return DataPath.InternalCachePath + "/AvatarAtlasesV2";
		}
	}

	public static string OldCacheDirectory
	{
		get
		{
			return DataPath.InternalCachePath + "/AvatarAtlases";
		}
	}

	/// <summary>
	/// アトラスのファイルパスを返します
	/// </summary>
	/// <returns>The path.</returns>
	/// <param name="hash">Hash value.</param>
	static string AtlasPath(string hash) {
		// Example: hash "ab12" gives CacheDirectory + "/ab12.atlas". The same path is used for
		// Exists, reading, writing and deletion.
		return CacheDirectory + "/" + hash + ".atlas";
	}

	/// <summary>
	/// AvatarAtlasをディスクに保存します
	/// </summary>
	/// <returns>The save atlas to disk.</returns>
	/// <param name="atlas">Atlas.</param>
	public static Promise<Unit> SaveAtlasToDisk(AvatarAtlas atlas) {
        // Without a texture nothing is written, and the returned promise is already rejected.
        if(atlas.Texture == null) return new RejectedPromise<Unit>(new System.Exception("Not Find AtlasTexture"));

		var textureData = atlas.Texture.EncodeToPNG();
		var rectData = JsonConvert.SerializeObject(atlas.Rects);
		// ASCII encoding here must match the ASCII decoding in LoadAtlasFromDisk.
		var bytes = System.Text.Encoding.ASCII.GetBytes(rectData);
		// The directory is created synchronously before the write is started.
		MakeCacheDirectory();

		// If the write fails, the archive at the atlas path is deleted and a warning is logged.
		return IODispatcher.Instance.WriteTarFile(AtlasPath(atlas.hashKey), new TarInfo[]{ new TarInfo(textureNameTag, textureData) , new TarInfo(rectNameTag, bytes)})
			.Fail(delegate(System.Exception ex) { 
				IODispatcher.Instance.Delete(AtlasPath(atlas.hashKey));
				Debug.LogWarning("Save Atlas Fail.\n" + ex.Message);
			});
	}

	static void MakeCacheDirectory() {
		if(Directory.Exists(CacheDirectory) == false) {
			Directory.CreateDirectory(CacheDirectory);
		}
	}

	/// <summary>
	/// キャッシュにアトラスが存在するか
	/// </summary>
	/// <returns><c>true</c>, if exists was gotten, <c>false</c> otherwise.</returns>
	/// <param name="hash">Hash value.</param>
	public static bool Exists(string hash) {
		return File.Exists(AtlasPath(hash));
	}

	/// <summary>
	/// キャッシュからアトラスを読み込む
	/// </summary>
	/// <returns>The atlas from disk.</returns>
	/// <param name="atlas">Atlas.</param>
	public static Promise<AvatarAtlas> LoadAtlasFromDisk(AvatarAtlas atlas) {
		// The Deferred is resolved or rejected from the read callbacks. When no archive exists, a
		// rejected promise is returned at once and the Deferred is never used.
		var deferred = new Deferred<AvatarAtlas>();
		if(Exists(atlas.hashKey))
		{
			IODispatcher.Instance.ReadTarFile(AtlasPath(atlas.hashKey))
			.Done(delegate(List<TarInfo> infoList) { 
				try
				{
					byte[] textureData = null;
					byte[] rectData = null;
					// A missing texture or rect entry throws into the catch below, which logs,
					// deletes the archive and rejects.
					if(infoList.Exists(i=>i.nameTag == textureNameTag)){
						textureData = infoList.Find(i=>i.nameTag == textureNameTag).data;
					}else {
						throw new System.Exception("Not Find Data:" + textureNameTag);
					}


					if(infoList.Exists(i=>i.nameTag == rectNameTag)){
						rectData = infoList.Find(i=>i.nameTag == rectNameTag).data;
					}else {
						throw new System.Exception("Not Find Data:" + rectNameTag);
					}

					var rectJson = System.Text.Encoding.ASCII.GetString(rectData);
					
					
					var rects = JsonConvert.DeserializeObject<Dictionary<string,Rect>>(rectJson);
					// LoadImage resizes the texture to the PNG's own dimensions, and passing true
					// makes the texture non-readable after upload.
					atlas.Texture = new Texture2D(128,128,TextureFormat.ARGB32, false);
					atlas.Texture.LoadImage(textureData, true);
					atlas.Rects = rects;
					// Build runs only after both Texture and Rects have been assigned.
					atlas.Build();


					deferred.Resolve(atlas);
				}catch(System.Exception e) {
					Debug.LogWarning("Load Atlas Faild.\n" + e.Message);
					IODispatcher.Instance.Delete(AtlasPath(atlas.hashKey));
					// Rejections from this method carry null rather than an exception.
					deferred.Reject(null);
				}
			})
			.Fail(delegate(System.Exception ex) {
				Debug.LogWarning("Load File Faild.\n" + ex.Message);
				IODispatcher.Instance.Delete(AtlasPath(atlas.hashKey));
				deferred.Reject(null);
			});
		}else {
			return new RejectedPromise<AvatarAtlas>(null);
		}

		return deferred;
	}

	/// <summary>
	/// Deletes the directory at OldCacheDirectory if it exists; the current cache directory is left
	/// untouched.
	/// </summary>
	public static void CreanUpOldCacheDirectory(){
		if(Directory.Exists(OldCacheDirectory)){
			IODispatcher.Instance.Delete(OldCacheDirectory);
		}
	}

}
