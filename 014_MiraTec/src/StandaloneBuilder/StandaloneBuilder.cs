using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using MiraTec.Model.VO;

using Ionic.Zip;
using MiraTec.Properties;
using System.Reflection;

namespace MiraTec.StandaloneBuilder
{
	public partial class StandaloneBuilder : Form
	{
		private DatabaseHelper dbHelper;
		
		/// <summary>
		/// Lists only books that have a download_date, i.e. ones with local files to pack. With no
		/// current user the list stays empty and Build can never be enabled.
		/// </summary>
		public StandaloneBuilder(DatabaseHelper db)
		{
			this.InitializeComponent();
			this.dbHelper = db;
			this.BooksList.ItemSelectionChanged += BookSelectionChanged;
			BooksList.Columns.Add("Id", -2, HorizontalAlignment.Left);
			BooksList.Columns.Add("Title", -2, HorizontalAlignment.Left);

			if (db.currentUser != null)
			{
				foreach (BookVO b in db.currentUser.books)
				{
					if (b.download_date != null)
					{
						BooksList.Items.Add(new ListViewItem(new string[] { b.id, b.title }));
					}
				}
			}
		}

		private void BookSelectionChanged(Object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// MultiSelect is false, so while Build is enabled SelectedItems[0] in BuildBtn_Click
			// is the one chosen book.
			BuildBtn.Enabled = e.IsSelected;
		}

		private void CancelBtn_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		private void radioDVD_CheckedChanged(object sender, EventArgs e)
		{
			WritablePartitionName.Enabled = false;
		}

		private void radioUSB_CheckedChanged(object sender, EventArgs e)
		{
			WritablePartitionName.Enabled = true;
		}

		private void BuildBtn_Click(object sender, EventArgs e)
		{
			// USB mode writes this name into the Storage setting, so it must not be empty. DVD
			// mode ignores the field.
			if (radioUSB.Checked && WritablePartitionName.Text == "")
			{
				MessageBox.Show("The writable part name can't be empty !");
				return;
			}

			// Not re-enabled afterwards, because the form closes at the end whether or not a file
			// was chosen.
			this.Enabled = false;
			this.progress.Visible = true;
			try
			{

			SaveFileDialog fileDialog = new SaveFileDialog();
			fileDialog.Filter = "Zip Files|*.zip";
			fileDialog.Title = "Save as";
			if (fileDialog.ShowDialog() == DialogResult.OK)
			{
				Trace.WriteLine("Standalone Builder :");
				string bookId = this.BooksList.SelectedItems[0].SubItems[0].Text;
				Trace.WriteLine("- book id = " + bookId);
				Trace.WriteLine("- book title = " + this.BooksList.SelectedItems[0].SubItems[1].Text);
				Trace.WriteLine("- file path = " + fileDialog.FileName);

				using (ZipFile zip = new ZipFile())
				{
					string currentDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();
					zip.AddDirectory(currentDir, ".app");
					// INFO: Le fichier de config est exclu à cause des problèmes d'accés aux fichiers concurrents
					zip.RemoveEntry(".app/" + AppDomain.CurrentDomain.FriendlyName + ".config");

					// epubReader.exe.config
					string appConfigPath = Path.Combine(currentDir, AppDomain.CurrentDomain.FriendlyName + ".config");
					// Each Replace matches only when the setting still holds the value expected in
					// the source config (True, False or Default). Any other value leaves the
					// setting unchanged and raises no error. $1 keeps the original whitespace
					// between the tags.
					string appConfig = File.ReadAllText(appConfigPath);
					// Debug à "false"
					string regEx = "<setting name=\"" + "Debug" + "\" serializeAs=\"" + "String" + "\">([\\r\\n\\s]*)<value>True</value>";
					string replace = "<setting name=\"" + "Debug" + "\" serializeAs=\"" + "String" + "\">$1<value>False</value>";
					Regex regex = new Regex(regEx);
					appConfig = regex.Replace(appConfig, replace);
					// Mode standalone à "true"
					regEx = "<setting name=\"" + "ModeStandalone" + "\" serializeAs=\"" + "String" + "\">([\\r\\n\\s]*)<value>False</value>";
					replace = "<setting name=\"" + "ModeStandalone" + "\" serializeAs=\"" + "String" + "\">$1<value>True</value>";
					regex = new Regex(regEx);
					appConfig = regex.Replace(appConfig, replace);
					// Identifier du livre
					regEx = "<setting name=\"" + "StandaloneId" + "\" serializeAs=\"" + "String" + "\">([\\r\\n\\s]*)<value>Default</value>";
					// The selected id goes in as typed; for example, id 42 gives
					// <value>42</value>.
					replace = "<setting name=\"" + "StandaloneId" + "\" serializeAs=\"" + "String" + "\">$1<value>" + bookId + "</value>";
					regex = new Regex(regEx);
					appConfig = regex.Replace(appConfig, replace);
					if (radioUSB.Checked)
					{
						// Modifier la variable Storage pour utilisée la partition amovible
						regEx = "<setting name=\"" + "Storage" + "\" serializeAs=\"" + "String" + "\">([\\r\\n\\s]*)<value>Default</value>";
						replace = "<setting name=\"" + "Storage" + "\" serializeAs=\"" + "String" + "\">$1<value>" + WritablePartitionName.Text + "</value>";
						regex = new Regex(regEx);
						appConfig = regex.Replace(appConfig, replace);
					}

					// Sauver le fichier de config modifié dans un dossier temp
					string tempAppConfig = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
					// This random temp folder holds both the edited config and the new database.
					// The config keeps the executable's config name so it lands at
					// .app/<exe>.config.
					Directory.CreateDirectory(tempAppConfig);
					try
					{
					appConfigPath = Path.Combine(tempAppConfig, AppDomain.CurrentDomain.FriendlyName + ".config");
					File.WriteAllText(appConfigPath, appConfig);
					
					// Ajouter le fichier de config dans l'archive zip.
					zip.AddFile(appConfigPath, ".app");

					// Recherche le fichier portant le nom de l'application au niveau du dossier parent de l'application
					string readerData = Directory.GetParent(currentDir).ToString();
					// A file named exactly like the executable in the application's parent folder
					// goes to the zip root. For example, C:\r\bin\epubReader.exe gives
					// C:\r\epubReader.exe.
					string directorydata = Path.Combine(readerData, AppDomain.CurrentDomain.FriendlyName);
					if (File.Exists(directorydata))
					{
						zip.AddFile(directorydata, "");	// importation du fichier au niveau 0 dans le zip
					}

					// Crée la base de données pour le standalone
					string standaloneDbPath = Path.Combine(tempAppConfig, Settings.DATABASE_NAME);
					// The helper is opened and closed at once. CopyToDB then fills the database in
					// this same folder, which is packed as .app/data/shelf.db.
					DatabaseHelper standaloneDb = new DatabaseHelper(tempAppConfig);
					standaloneDb.Close();

					// Copie les données de l'utilisateur dans le fichier db
					dbHelper.CopyToDB(tempAppConfig, dbHelper.currentUser.username, bookId, DatabaseHelper.CopyUserData.None);

					// Ajoute la db dans le zip
					zip.AddFile(standaloneDbPath, ".app/data");

					// Ajoute les epubs dans le zip
					zip.AddDirectory(Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/" + bookId), ".app/data/epubs/" + bookId);

					// DotNetZip reads the added files at Save, so the temp config and database
					// must still exist here.
					zip.Save(fileDialog.FileName);
					}
					finally
					{
						try
						{
							Directory.Delete(tempAppConfig, true);
						}
						catch (IOException)
						{
						}
					}
				}

				MessageBox.Show("Zip successfully created : " + fileDialog.FileName);
			}
			else
			{
				MessageBox.Show("No operation performed !");
			}
			}
			finally
			{
				this.Close();
			}
		}
	}

	class StandaloneBuilderManager
	{
		private DatabaseHelper dbHelper;

		public static Form parentForm { get; set; }

		private delegate void StandaloneBuilderDelegate();

		public StandaloneBuilderManager(DatabaseHelper db)
		{
			this.dbHelper = db;
		}

		public void Show()
		{
			// Show may be called from any thread. parentForm must be set first.
			if (StandaloneBuilderManager.parentForm.InvokeRequired)
			{
				StandaloneBuilderManager.parentForm.Invoke(new StandaloneBuilderDelegate(ShowStandaloneBuilder));
			}
			else
			{
				ShowStandaloneBuilder();
			}
		}

		private void ShowStandaloneBuilder()
		{
			using (StandaloneBuilder standaloneBuilder = new StandaloneBuilder(dbHelper))
			{
				standaloneBuilder.ShowDialog(StandaloneBuilderManager.parentForm);
			}
		}
	}
}
