/*
 * Allows one instance through a named mutex, then checks the database, then requires the F_KeyCtrl
 * dialog to return OK before running F_main.
 */
using System;
using System.Windows.Forms;

namespace RoboSearchY
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			System.Threading.Mutex mutex = new System.Threading.Mutex( false, "RoboSearchY" );

			// A zero timeout returns at once; false means another process holds the mutex, so
			// there is nothing to release.
			if( !mutex.WaitOne( 0, false ) ) {
				MessageBox.Show("既に起動しています。");
				return;
			}

			C_dbcheck ck = new C_dbcheck();
			if(ck.DBVersionCheck() == false)
			{
				mutex.ReleaseMutex();
				return;
			}

			F_KeyCtrl ini = new F_KeyCtrl(0);
			if(ini.DialogResult != DialogResult.OK)
			{
				mutex.ReleaseMutex();
				return;
			}
			ini.Dispose();
			ini = null;

			Application.Run(new F_main());

			mutex.ReleaseMutex();
		}
	}
}
