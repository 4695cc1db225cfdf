using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Precision.Common;

namespace Posh.Pi;

public partial class MainWindow : Window
{
	private readonly MainWindowViewModel viewModel;

	public MainWindow()
	{
		InitializeComponent();
		DataContext = viewModel = this.GetRequiredService<MainWindowViewModel>();
		ContentRendered += (_, _) => App.CloseSplashScreen();
	}

	/// <summary>
	/// WPF's SelectedItems can't be bound, so the selection is copied into the view model.
	/// </summary>
	private void DealersGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		viewModel.SelectedDealers.Clear();
		foreach (ObservableSalesDealer dealer in DealersGrid.SelectedItems)
			viewModel.SelectedDealers.Add(dealer);
		SaveDealerEdits.IsEnabled = viewModel.HasSelectedDealers();
	}

	/// <summary>
	/// A CSV file with one dealer a line: its name and its dealer codes, in any order. A dealer
	/// already stored under that name keeps its ID and is replaced; a new one gets the next
	/// number.
	/// </summary>
	private void ImportDealers_Click(object sender, RoutedEventArgs e)
	{
		var dialog = new OpenFileDialog { Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*" };
		if (dialog.ShowDialog(this) != true)
			return;

		using var scope = App.ServiceProvider!.CreateScope();
		using var remoteDb = scope.ServiceProvider.GetRequiredService<RemoteDb>();
		var newDealers = new List<ObservableSalesDealer>();
		foreach (var line in File.ReadAllLines(dialog.FileName).Where(x => x.IsNotNullOrWhiteSpace()))
		{
			using var db = new DemoDb(false);
			var dealer = new ObservableSalesDealer(new SalesDealer(line.Split(',').Select(x => x.Trim()).ToArray()));
			if (db.TryFindDealerID(dealer.DealerName, out var dealerID))
			{
				dealer.SalesDealer.DealerID = dealerID;
				db.UpdateDealer(remoteDb, dealer);
				var stored = viewModel.Dealers.FirstOrDefault(x => x.SalesDealer.DealerID == dealerID);
				if (stored != null)
					viewModel.Dealers[viewModel.Dealers.IndexOf(stored)] = dealer;
			}
			else
			{
				dealer.SalesDealer.DealerID = viewModel.GetNextDealerNumber();
				newDealers.Add(dealer);
			}
		}

		using (var db = new DemoDb(false))
			db.SaveDealerVehicles(remoteDb, newDealers.ToArray());
		newDealers.ForEach(viewModel.Dealers.Add);
	}

	/// <summary>
	/// Stores the selected dealers as edited in the grid, with their vehicles anew.
	/// </summary>
	private void SaveDealerEdits_Click(object sender, RoutedEventArgs e)
	{
		DealersGrid.CommitEdit(DataGridEditingUnit.Row, true);
		using var scope = App.ServiceProvider!.CreateScope();
		using var remoteDb = scope.ServiceProvider.GetRequiredService<RemoteDb>();
		foreach (var dealer in viewModel.SelectedDealers)
		{
			using var db = new DemoDb(false);
			db.UpdateDealer(remoteDb, dealer);
		}
	}
}
