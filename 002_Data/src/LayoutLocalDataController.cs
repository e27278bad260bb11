/*
 * Stores one layout per user as a JSON file under the internal data path. Save packs a
 * LayoutModel's number and copied positions into LocalSaveData, Load rebuilds a LayoutModel from
 * that file, and Remove deletes it asynchronously and returns a promise.
 */
using System.Collections.Generic;
using SybeVo;
using UniRx;
using Model;
using UniPromise;
using System.IO;

public class LayoutLocalDataController {
	private string DirectoryPath
	{
		get
		{
			return ZaldeTia.UnityDataPath.DataPath.InternalFilesPath + "/layout";
		}
	}

	private string FileName
	{
		get
		{
			// The leading slash lets the name be appended straight to DirectoryPath, so a user
			// code of 42 gives "/LocalData_42".
			var suffix = "/LocalData_{0}";
			var usercode = Game.User.UserCode;
			return string.Format(suffix, usercode);
		}
	}

	public bool existLocalData
	{
		get
		{
			// The path is rebuilt from the current user code on every access, as it is in Save,
			// Load and Remove, so all of them target the file of whichever user is current.
			return File.Exists(DirectoryPath + FileName);
		}
	}

	/// <summary>
	/// 保存する
	/// </summary>
	/// <param name="layout"></param>
	public void Save(LayoutModel layout)
	{
		var saveData = new LocalSaveData(layout.LayoutNumber, layout.CopiedPositions);
		JsonSaveService.WriteFile(DirectoryPath, FileName, saveData);
	}

	/// <summary>
	/// 読み込む
	/// </summary>
	public LayoutModel Load()
	{
		return new LayoutModel(JsonSaveService.ReadFile<LocalSaveData>(DirectoryPath, FileName));
	}

	/// <summary>
	/// 削除する
	/// </summary>
	public Promise<Unit> Remove()
	{
		return IODispatcher.Instance.Delete(DirectoryPath + FileName);
	}

	[System.Serializable]
	public class LocalSaveData
	{
		public int layoutNumber;
		public List<LayoutPosition> positions;

		public LocalSaveData(int layoutNumber, List<LayoutPosition> positions)
		{
			this.layoutNumber = layoutNumber;
			this.positions = positions;
		}
	}
}
