using System.Collections.Generic;
using Sydalin.DAM.Core.Interfaces.Managers;

namespace Sydalin.DAM.Core.Managers
{
	/// <summary>
	/// Pairs the order in which dump states are added with the order in which states are received:
	/// the Nth received state needs saving if the Nth added state was marked.
	/// </summary>
	public class DumpCounter: IStateSaver
	{
		private int _dumpCounter;
		private int _stateCounter;
		private List<int> _statesToSave;
		private object _syncObject = new object();

		public DumpCounter()
		{
			_statesToSave = new List<int>();
		}

		public void AddDumpState(bool isNeedSave = false)
		{
			System.Threading.Interlocked.Increment(ref _dumpCounter);

			if (isNeedSave)
			{
				lock (_syncObject)
				{
					// Reads the counter after the increment without a lock, so two concurrent adds
					// can record the same number.
					_statesToSave.Add(_dumpCounter);
				}
			}
		}

		public bool IsNeedSaveReceivedState()
		{
			bool isNeedSave = false;
			System.Threading.Interlocked.Increment(ref _stateCounter);
			lock (_syncObject)
			{
				// Each marked number is matched once and removed, so the list does not keep
				// growing.
				if (_statesToSave.Contains(_stateCounter))
				{
					_statesToSave.Remove(_stateCounter);
					isNeedSave = true;
				}
			}

			return isNeedSave;
		}
	}
}
