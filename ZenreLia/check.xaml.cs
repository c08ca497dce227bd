/*
 * Stores MySQL connection settings, runs an update check through a new MainPage, then reads every
 * worlditems row with itemid 134 into table cells showing value, interior, dimension and
 * coordinates. Values above 50000 are coloured red, and any failure shows an alert.
 */
using MySqlConnector;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreLia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class check : ContentPage
	{
		public String ip2 = String.Empty, user2 = String.Empty, database2 = String.Empty, port2 = String.Empty, password2 = String.Empty;
		public check(string ip2,string user2,string database2,string port2,string password2)
		{
			InitializeComponent();
			this.ip2 = ip2; this.user2 = user2; this.database2 = database2; this.port2 = port2; this.password2 = password2;
			MainPage main = new MainPage();
			main.checkUpdates(false);
			// The method is async void, so the constructor returns before rows arrive, and cells
			// appear as the reader yields them.
			SearchForGroundMoney();
		}
		private async void SearchForGroundMoney()
		{
			string constring = "server=" + this.ip2 + ";user=" + this.user2 + ";database=" + this.database2 + ";port=" + this.port2 + ";password=" + this.password2;
			MySqlConnection conn = new MySqlConnection(constring);
			try
			{
				conn.Open();
				MySqlCommand cmd = new MySqlCommand("SELECT itemvalue,x,y,z,interior,dimension,creator FROM worlditems WHERE itemid=134", conn);
				var rdr = await cmd.ExecuteReaderAsync();
				while (await rdr.ReadAsync())
				{
					TextCell cell = new TextCell();
					cell.Text =rdr[0]?.ToString()+"$ /setint "+ rdr[4]?.ToString()+" /setdim "+ rdr[5]?.ToString() ;
					cell.Detail = "/setxyz " + rdr[1].ToString() +" "+ rdr[2].ToString() +" "+ rdr[3].ToString() ;
					// A null or non-numeric itemvalue throws here, jumping to the catch and
					// skipping all later rows.
					if (double.Parse(rdr[0].ToString()) > 50000)
					{
						cell.TextColor = Color.Red;
						cell.DetailColor = Color.Red;
					}
					tablesection_1.Add(cell);
				}
			}catch (Exception e)
			{
				await DisplayAlert("حدث خطئ", "حدث خطئ ما"+e?.ToString(), "حسنا");
			}
			conn.Close();
		}
	}
}
