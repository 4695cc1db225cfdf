namespace Fatr;

/// <summary>
/// Provides a static method to check if a file is locked.
/// </summary>
public class FileLocker
{
	/// <summary>
	/// Mutable statics; changes apply to every later call that uses the defaults.
	/// </summary>
	public static TimeSpan FileCheckDelay = TimeSpan.FromSeconds(2);
	public static TimeSpan DefaultTimeout = TimeSpan.FromMinutes(5);

	/// <summary>
	/// Determines whether the specified file is locked.
	/// </summary>
	/// <param name="file">The file to check.</param>
	/// <returns>
	///   <c>true</c> if the file is locked; otherwise, <c>false</c>.
	/// </returns>
	public static bool IsFileLocked(FileInfo file)
	{
		try
		{
			// Opening read-write with FileShare.None fails while any other handle is open, and
			// that failure is what marks the file as locked.
			using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
		}
		catch (FileNotFoundException)
		{
			// A missing file is rethrown rather than reported as locked, so callers can tell the
			// two apart.
			throw;
		}
		catch (IOException)
		{
			//the file is unavailable because it is:
			//still being written to
			//or being processed by another thread
			return true;
		}

		//file is not locked
		return false;
	}

	/// <summary>
	/// Waits for the file to unlock.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <param name="fileMustExist">if set to <c>true</c> [file must exist].</param>
	/// <returns></returns>
	public static Task<bool> WaitForFileToUnlock(string path, CancellationToken cancellationToken, bool fileMustExist = true)
	{
		return TryWaitForFileToUnlock(path, FileCheckDelay, DefaultTimeout, cancellationToken, fileMustExist);
	}

	/// <summary>
	/// Waits for file to unlock.
	/// </summary>
	/// <param name="path">The filepath of the file.</param>
	/// <param name="timeout">How long to wait for the file to unlock.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <param name="fileMustExist">if set to <c>true</c> [file must exist].</param>
	/// <returns></returns>
	public static Task<bool> WaitForFileToUnlock(string path, TimeSpan timeout, CancellationToken cancellationToken, bool fileMustExist = true)
	{
		return TryWaitForFileToUnlock(path, FileCheckDelay, timeout, cancellationToken, fileMustExist);
	}


	/// <summary>
	/// A zero delay or timeout is replaced by the static defaults, so a zero wait can't be asked
	/// for.
	/// </summary>
	public static async Task<bool> TryWaitForFileToUnlock(string path, TimeSpan fileCheckDelay = default, TimeSpan timeout = default, CancellationToken cancellationToken = default, bool fileMustExist = true)
	{
		if (fileCheckDelay == default) { fileCheckDelay = FileCheckDelay; }
		if (timeout == default) { timeout = DefaultTimeout; }

		// Ends when either the caller cancels or the timeout elapses; both make the method return
		// false.
		using var timeoutSource = new CancellationTokenSource(timeout);
		using var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutSource.Token);

		try
		{
			// see if the file exists.
			var file = new FileInfo(path);
			if (file.Exists) // we got to check this, if the file doesn't exist, the loop will never end.
			{
				while (!tokenSource.IsCancellationRequested)
				{
					if (!IsFileLocked(file)) { break; }
					await Task.Delay(fileCheckDelay, tokenSource.Token);
				}

				// Checked again after the loop because the loop also ends on cancellation, not
				// only when the file unlocks.
				if (tokenSource.IsCancellationRequested) { return false; }
				return true;
			}

			// With fileMustExist false a missing file counts as success.
			if (fileMustExist) { return false; }
			return true; // if file doesn't exists then there is nothing to wait for. It was already deleted.
		}
		catch (FileNotFoundException)
		{
			// The file can be deleted between the existence check and the lock probe.
			return false;
		}
		catch (OperationCanceledException)
		{
			return false;
		}
	}





}
