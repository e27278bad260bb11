/*
 * Queues short messages and shows them as SimpleMessage instances in a grid, at most three at
 * once, spaced one second apart. Add enqueues and, while activated, calls ShowQueue, which starts
 * one drain coroutine guarded by outputNow. The drain stops when the queue empties, when the
 * notifier is deactivated, or when the container holds three children. Each finished message calls
 * ShowQueue again to resume. Entries carry a category-and-id key so queued ones can be removed, as
 * happens for Avatar entries when AvatarManager reports a deleted avatar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniLinq;
using System;

/// <summary>
/// SimpleMessageの呼び出し口です
/// </summary>
public class SimpleMessageNotifier : SingletonBehaviour<SimpleMessageNotifier> {
	/// <summary>
	/// エントリー
	/// キューの中身はこれになります
	/// </summary>
	[Serializable]
	public class Entry {
		public enum Category {
			None,
			Avatar,
			Trade,
		}

		public string message;
		public Category category;
		public SimpleMessage.Pattern pattern;

		int contentId;
		/// <summary>
		/// Built on first use from category and contentId; for example, Avatar with 12 gives
		/// "Avatar_12".
		/// </summary>
		string key;

		public Entry(string message, SimpleMessage.Pattern pattern = SimpleMessage.Pattern.Default)
			: this(Category.None, 0, message, pattern) {
		}

		public Entry(Category category, int contentId, string message,
			SimpleMessage.Pattern pattern = SimpleMessage.Pattern.Default) {
			this.category = category;
			this.contentId = contentId;
			this.message = message;
			this.pattern = pattern;
		}

		/// <summary>
		/// キーを取得します
		/// </summary>
		public string Key {
			get {
				if (string.IsNullOrEmpty(key)) {
					key = CreateKey(category, contentId);
				}
				return key;
			}
		}

		public static string CreateKey(Category category, int contentId) {
			return string.Format("{0}_{1}", category, contentId);
		}
	}

	/// <summary>同時表示できる数</summary>
	const int maxDispCount = 3;
	/// <summary>ミニメッセージ生成時の待ち時間</summary>
	const float waitForGenerate = 1f;

	[SerializeField] UIGrid container;
	[SerializeField] GameObject prefab;

	bool activate = false;
	bool outputNow = false;

	Queue<Entry> entryQueue = new Queue<Entry>();

	public override void SingleAwake() {
		// Starts inactive, so messages only queue until Activate is called.
		Deactivate();

		// AddTo ends the subscription together with this object.
		SingletonBehaviour<AvatarManager>.Instance.OnDeleteObservable.Subscribe(avatar => {
			Delete(Entry.Category.Avatar, avatar.id.Value);
		}).AddTo(this);
	}

	public void Activate() {
		activate = true;

		ShowQueue();
	}

	public void Deactivate() {
		activate = false;
	}

	public bool Empty {
		get {
			return entryQueue.Count <= 0;
		}
	}

	// メッセージを登録します
	public void Add(string message, SimpleMessage.Pattern pattern = SimpleMessage.Pattern.Default) {
		entryQueue.Enqueue(new Entry(message, pattern));

		// 有効時は即時抽出１
		if (activate) {
			ShowQueue();
		}
	}
	// メッセージを登録します
	public void Add(Entry.Category category, int contentId, string message,
		SimpleMessage.Pattern pattern = SimpleMessage.Pattern.Default) {
		entryQueue.Enqueue(new Entry(category, contentId, message, pattern));

		// 有効時は即時抽出１
		if (activate) {
			ShowQueue();
		}
	}

	// メッセージを登録します
	public void AddWithAvatarCategory(int contentId, string message,
		SimpleMessage.Pattern pattern = SimpleMessage.Pattern.Default) {
		Add(Entry.Category.Avatar, contentId, message, pattern);
	}

	public void AddWithTradeCategory(string message, int contentId = 0, SimpleMessage.Pattern pattern = SimpleMessage.Pattern.Default) {
		Add(Entry.Category.Trade, contentId, message, pattern);
	}

	// キューからContentIdに該当する情報を削除します
	public void Delete(Entry.Category category, int contentId) {
		// Uncategorized entries all share the key "None_0", so they are never deleted this way.
		if (category == Entry.Category.None) {
			return;
		}

		// 必要なキューを削除
		var entries = entryQueue.ToList();
		string key = Entry.CreateKey(category, contentId);
		if (entries.RemoveAll(entry => entry.Key == key) > 0) {
			entryQueue.Clear();
			entryQueue = new Queue<Entry>(entries);
		}
	}

	/// <summary>
	/// キューの抽出（表示）を実行します
	/// 複数のメッセージが登録される可能性もあるのでコルーチンです
	/// </summary>
	public void ShowQueue() {
		// 表示するものがない
		if (Empty) {
			return;
		}

		// 登録が無効
		if (!activate) {
			return;
		}

		// 描画中に多重呼出しされた
		// 特に何もせず終了
		if (outputNow) {
			return;
		}

		// Set before the coroutine starts and reset only at its end, so calls made during a drain
		// return early and rely on the running loop.
		outputNow = true;

		StartCoroutine(_ShowQueue());
	}
	IEnumerator _ShowQueue() {
		// 次のアイテムがあるなら
		while (!Empty) {
			// コルーチン待ちの間に無効になる可能性もある
			if (!activate) {
				break;
			}

			// 最大表示数に達しているなら次回回し
			if (container.transform.childCount >= maxDispCount) {
				break;
			}

			// 次のメッセージを取得
			var entry = entryQueue.Dequeue();

			// 　メッセージ生成
			var pattern = entry.pattern;
			GenerateMessage(entry.message, pattern);

			// コンテナをモリモリリポジションします
			container.repositionNow = true;
			container.Reposition();

			// 待ち
			yield return new WaitForSeconds(waitForGenerate);
		}

		// 描画終了のお知らせ
		outputNow = false;
	}

	// メッセージ生成
	void GenerateMessage(string message, SimpleMessage.Pattern pattern) {
		// Builds the message from the prefab, puts it under the grid and normalizes its transform.
		// OnMessageFinish runs before SimpleMessage calls Close on itself.
		var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<SimpleMessage>(prefab);
		ui.transform.parent = container.transform;

		Util.Normalize(ui.transform);

		ui.Initialize(message, pattern, OnMessageFinish);
	}

	// 終了時
	void OnMessageFinish() {
		// コンテナをモリモリリポジションします
		container.repositionNow = true;
		container.Reposition();

		// 再度取得する
		ShowQueue();
	}
}
