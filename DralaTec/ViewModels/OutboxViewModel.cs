using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DralaTec.Common;
using DralaTec.Models;
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
	/// <summary>
	/// Lists pending sync records and lets the user trigger a sync pass to refresh them.
	/// </summary>
	public class OutboxViewModel : DralaTec.DataFramework.ViewModelBase
	{
		public OutboxViewModel(Page p) : base(p)
		{
			this.Title = Resources.DisplayableResources.Module_Outbox;
		}

		public List<SyncRecord> SyncRecords
		{
			// Reads the shared record list on each access, so raising SyncRecords is enough to
			// refresh the screen.
			get => SyncRecordManager.SyncRecords;
		}

		private SyncRecord selectedSyncRecord;
		public SyncRecord SelectedSyncRecord
		{
			get => this.selectedSyncRecord;
			set
			{
				this.SetProperty(ref this.selectedSyncRecord, value);

				// Selection is reset to null right away, so tapping a row leaves nothing selected;
				// the nested set stops at the null check.
				if (this.selectedSyncRecord == null) return;

				this.SelectedSyncRecord = null;
			}
		}

		private Command refreshCommand;
		public Command RefreshCommand
		{
			get => this.refreshCommand ??
				(this.refreshCommand = new Command(this.ExecuteRefreshCommand));
		}

		private void ExecuteRefreshCommand()
		{
			// Ignores refresh requests while a sync pass is already running.
			if (this.IsBusy) return;

			this.IsBusy = true;

			// Runs the sync off the UI thread; if DoWork throws, the error is logged and IsBusy is
			// still cleared.
			Task.Factory.StartNew(() =>
			{
				// Check If there's anything new to sync
				try
				{
					DataSyncService.Instance.DoWork();
				}
				catch (Exception ex)
				{
					LocalErrorLogManager.Instance.LogException(ex);
				}

				Device.BeginInvokeOnMainThread(() =>
				{
					// Refresh the outbox list in the screen
					OnPropertyChanged("SyncRecords");

					this.IsBusy = false;

					return;
				});

				return;
			});
		}
	}
}
