/*
 * Handles a tap on a mission cell by first looking up a backend Logs row for this device and the
 * cell's text, which decides whether acceptance or completion is offered; a row with isDone 2
 * instead disables the cell and stops. The chosen option then inserts a Logs row, copies a proof
 * message and opens a channel, shows the cell's details with copy choices, or copies the cell's
 * BindingContext. Two connections built from BackendConnectionString serve the lookup and the
 * insert, and both are closed at the end.
 */
using Xamarin.Forms;
using SQLite;
using Xamarin.Essentials;
using MySqlConnector;

namespace ZenreLia
{
    public partial class MainPage : TabbedPage
    {
        /// <summary>
        /// The sender must be a TextCell: its Text is the offer name keyed in Logs, and its
        /// BindingContext holds the text copied for sharing.
        /// </summary>
        private async void Mission_Tapped(object sender, System.EventArgs e)
        {
            string action;

            string actionLog = "";

            /// Creates a new connection
            MySqlConnection myConnection = new MySqlConnection(BackendConnectionString);
            // The lookup runs on this second connection; myConnection is opened only if the accept
            // option inserts a row.
            MySqlConnection myConnection2 = new MySqlConnection(BackendConnectionString);

            // Startup.License serves as the device identifier written to and matched against
            // Logs.DeviceID.
            string deviceId = Startup.License;

            try
            {
                myConnection2.Open();
            MySqlCommand cmd2 = new MySqlCommand("SELECT DeviceID,isDone FROM Logs WHERE DeviceID=@theDeviceID AND offerName=@offerName", myConnection2);
            cmd2.Parameters.Add("@theDeviceID", MySqlDbType.String);
            cmd2.Parameters["@theDeviceID"].Value = deviceId;
            cmd2.Parameters.AddWithValue("@offerName", ((TextCell)sender).Text);

            MySqlDataReader rdr = await cmd2.ExecuteReaderAsync();
            string readDeviceId = "";
                        int isDone = 0;
            // With several matching rows, the values of the last row read are kept.
            while (await rdr.ReadAsync())
            {
                readDeviceId = rdr[0].ToString();
                isDone = int.Parse(rdr[1].ToString());
                
            }
            // A matching row means the mission was already accepted, so completion is offered
            // instead of acceptance.
            if (readDeviceId == deviceId && readDeviceId != null && readDeviceId != "")
            {
                actionLog = "إتمام المهمة وإرسال الدليل";
                // isDone 2 marks a finished mission: the cell is disabled and its text prefixed,
                // so Task becomes (Done Before)Task, and no options are shown.
                if(isDone == 2)
                {
                    /// Here check if the offer was done before
                    ((TextCell)sender).IsEnabled = false;
                    ((TextCell)sender).Text = "(Done Before)" + ((TextCell)sender).Text;
                    // Closed here because the early return skips the closes at the end.
                    myConnection2.Close();
                    return;
                }
            }
            else
            {
                actionLog = "قبول المهمة";
            }
        }
        catch
        {

                // After a failed lookup the alert is shown and the option sheet still opens, with
                // actionLog still empty.
                await DisplayAlert("حدث خطئ","حدث خطئ ما,حاول لاحقا\nERROR_576","حسنا");            }

            // The returned label is matched against the same literals in the switch, so a label
            // changed here must change in its case too; the close button matches no case.
            action = await DisplayActionSheet("حدد الخيار المناسب", "اغلاق", actionLog, "عرض تفاصيل الجائزة", "نسخ المهمة لمشاركتها");
             switch (action)
            {
                // Accepting only inserts the offer name and device id; isDone is not set by this
                // code.
                case "قبول المهمة":
                    myConnection.Open();
                    MySqlCommand cmd = new MySqlCommand("INSERT INTO Logs(offerName,DeviceID) VALUES(@offerName,@theDeviceID)", myConnection);
                    cmd.Parameters.Add("@theDeviceID", MySqlDbType.String);
                    cmd.Parameters["@theDeviceID"].Value = deviceId;
                    cmd.Parameters.Add("@offerName", MySqlDbType.String);
                    cmd.Parameters["@offerName"].Value = ((TextCell)sender).Text;
                    await cmd.ExecuteNonQueryAsync();

                    break;
                case "إتمام المهمة وإرسال الدليل":


                    string channel = await DisplayActionSheet("كيف تريد إرسال الدليل؟", "إغلاق", null, "ديسكورد","فيسبوك","فتح موقع سحابة النخيل","وتساب");

                    // The proof message carries the offer name and device id, the same two values
                    // the Logs row is keyed on.
                    string proof = ((TextCell)sender).Text + "\n\n My Device ID:" + deviceId
                  + "\n\n سأرسل صورة ورابط للدليل الان";

                    // Copied before any channel opens, so the message is on the clipboard even
                    // when the channel sheet is closed.
                    await Clipboard.SetTextAsync(proof);

                    switch (channel)
                    {
                        case "ديسكورد":
                            await Launcher.OpenAsync("https://palm-cloud.example/discord");
                            break;
                        case "فيسبوك":
                            await Launcher.OpenAsync("https://palm-cloud.example/facebook");
                            break;
                        case "فتح موقع سحابة النخيل":

                            await Launcher.OpenAsync("https://palm-cloud.example");
                            break;
                        case "وتساب":

                            await Launcher.OpenAsync("https://wa.me/+10000000000?text=" + System.Uri.EscapeDataString(proof));

                            break;
                      

                    }

                    // The answer only decides whether a notice is shown; nothing is written to the
                    // backend here.
                    bool choice = await DisplayAlert("تأكيد", "هل قمت بإرسال الدليل؟ يرجى التحديد بعناية", "نعم", "لا");

                    if (choice == true)
                    {
                        await DisplayAlert("تم الأمر", "قيد المراجعة, يرجى عدم التواصل , ستتم مراجعة التأكيد يدويا من قبل الإدارة وإضافة النقاط قريبا", "حسنا");
                    }
                    break;
                case "عرض تفاصيل الجائزة":
                    string content = ((TextCell)sender).Text + "\n\n" + ((TextCell)sender).Detail + "\n\n" + ((TextCell)sender).BindingContext;


                    // True copies the whole content; false copies only the BindingContext line.
                    bool copyAll = await DisplayAlert("المحتوى", content, "نسخ بالكامل", "نسخ السطر الاخير فقط");

                    if (copyAll == true)
                    {
                        await Clipboard.SetTextAsync(content);
                    }
                    else
                    {
                        await Clipboard.SetTextAsync(((TextCell)sender).BindingContext.ToString());

                    }

                    break;
                case "نسخ المهمة لمشاركتها":

                    await Clipboard.SetTextAsync(((TextCell)sender).BindingContext.ToString());

                    break;
            }

            // Reached on every path except the done-before return; closing myConnection when it
            // was never opened does nothing.
            myConnection2.Close();
            myConnection.Close();
        }
    }
}
