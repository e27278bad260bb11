/*
 * Checks what is kept on the device. An encrypted id reads back unchanged and no longer shows its
 * plain text. SQLite transactions roll back as one unit, however deeply they are nested. Each
 * transaction test runs the migration first and tags its rows with a fresh Guid prefix, so it
 * reads only its own rows. It deletes those rows before asserting.
 */
using System;
using System.Linq;
using LocalDataBase;
using Xunit;
using ZaldeTia;

/// <summary>Rules of what the game keeps on the device: the encrypted device id (AESEncryption) and the local SQLite transactions.</summary>
public class InfrastructureStorageTests
{
	[Fact]
	public void TheDeviceIdKeptEncryptedReadsBackTheSame()
	{
		GameHarness.Start();
		var id = Guid.NewGuid().ToString();

		var kept = AESEncryption.Encrypt(id);

		Assert.DoesNotContain(id, kept);
		Assert.Equal(id, AESEncryption.Decrypt(kept));
	}

	[Fact]
	public void AFailedStepUndoesItsWholeTransaction_NestedStepsCommitWithTheOutermost()
	{
		GameHarness.Start();
		BaseSQLiteStorage<SchemaVersionRecord>.Migrate();
		var mark = Guid.NewGuid().ToString("N");
		Exception failed = null;

		// The outer step saves a, the nested step saves b, then the outer step throws. Neither a
		// nor b is expected to be kept, so the nested step committed nothing on its own, and the
		// exception goes to the error callback.
		Transaction.Execute(() => {
			new SchemaVersionRecord { version = mark + "a" }.Save();
			Transaction.Execute(() => new SchemaVersionRecord { version = mark + "b" }.Save());
			throw new InvalidOperationException("disk full");
		}, e => failed = e);
		// With no failure, the nested d commits together with the outer c, and they are read back
		// in that order.
		Transaction.Execute(() => {
			new SchemaVersionRecord { version = mark + "c" }.Save();
			Transaction.Execute(() => new SchemaVersionRecord { version = mark + "d" }.Save());
		});
		var kept = SchemaVersionRecord.Table().ToList().Where(r => r.version.StartsWith(mark)).ToList();
		kept.ForEach(r => r.Delete());

		Assert.Equal("disk full", failed.Message);
		Assert.Equal(new[] { mark + "c", mark + "d" }, kept.Select(r => r.version).ToArray());
	}

	[Fact]
	public void AFailedNestedStepUndoesTheOutermostTransaction_AndLaterTransactionsStillCommit()
	{
		GameHarness.Start();
		BaseSQLiteStorage<SchemaVersionRecord>.Migrate();
		var mark = Guid.NewGuid().ToString("N");
		Exception failed = null;

		Transaction.Execute(() => {
			new SchemaVersionRecord { version = mark + "a" }.Save();
			// The nested step throws and has no callback of its own. The exception reaches the
			// outermost call's callback and undoes a along with b.
			Transaction.Execute(() => {
				new SchemaVersionRecord { version = mark + "b" }.Save();
				throw new InvalidOperationException("disk full");
			});
		}, e => failed = e);
		// A transaction run after the failure still commits its row.
		Transaction.Execute(() => new SchemaVersionRecord { version = mark + "c" }.Save());
		var kept = SchemaVersionRecord.Table().ToList().Where(r => r.version.StartsWith(mark)).ToList();
		kept.ForEach(r => r.Delete());

		Assert.Equal("disk full", failed.Message);
		Assert.Equal(new[] { mark + "c" }, kept.Select(r => r.version).ToArray());
	}
}
