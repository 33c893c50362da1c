/*
 * Lets the user pick a font family and a size from two pickers, swaps the app's merged resource
 * dictionary to the matching theme, resets the top-bar and tab-bar colors, and then sends the
 * choice to the server. OnAppearing fills the pickers from App.SysSetting. Both the button and the
 * item click run ApplySetting, which changes resources at once. SubmitDataAsync saves the indices
 * only after the server answers with Id 1.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SelmeLio.Themes;

namespace SelmeLio.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClientSetting : ContentPage {

		/// <summary>
		/// One instance serves every submission from this page.
		/// </summary>
		readonly SelmeLio.Services.RestService restService = new SelmeLio.Services.RestService();

		public ClientSetting() {
			InitializeComponent();
			topLab.Text = "设置";
		}

		void TapGestureRecognizerBack_Tapped(object sender, EventArgs e) {
			Navigation.PopAsync();
		}

		void Button_Clicked(object sender, EventArgs e) {
			ApplySetting();
		}

		/// <summary>
		/// Merged dictionaries are cleared before exactly one theme is added, so themes never
		/// stack. Any index outside 0–3, such as -1 when nothing is selected, falls back to
		/// SmallDTheme.
		/// </summary>
		void ApplySetting() {
			var zt = ztp.SelectedIndex;
			var zh = zhp.SelectedIndex;
			Application.Current.Resources.MergedDictionaries.Clear();
			try {
				switch(zt) {
				case 0://系统字体
					switch(zh) {
					case 0: //小
						App.Current.Resources.MergedDictionaries.Add(new TinyDTheme());
						break;
					case 1: //标准
						App.Current.Resources.MergedDictionaries.Add(new SmallDTheme());
						break;
					case 2: //中
						App.Current.Resources.MergedDictionaries.Add(new MediumDTheme());
						break;
					case 3: //大
						App.Current.Resources.MergedDictionaries.Add(new LargeDTheme());
						break;
					default:
						App.Current.Resources.MergedDictionaries.Add(new SmallDTheme());
						break;
					}
					break;
				case 1://思源黑体
					switch(zh) {
					case 0: //小
						App.Current.Resources.MergedDictionaries.Add(new TinyFTheme());
						break;
					case 1: //标准
						App.Current.Resources.MergedDictionaries.Add(new SmallFTheme());
						break;
					case 2: //中
						App.Current.Resources.MergedDictionaries.Add(new MediumFTheme());
						break;
					case 3: //大
						App.Current.Resources.MergedDictionaries.Add(new LargeFTheme());
						break;
					default:
						App.Current.Resources.MergedDictionaries.Add(new SmallFTheme());
						break;
					}
					break;
				default:
					App.Current.Resources.MergedDictionaries.Add(new SmallDTheme());
					break;
				}
			} catch {
				// If building a theme throws, the cleared dictionaries get the default theme so
				// the app keeps its styles.
				App.Current.Resources.MergedDictionaries.Add(new SmallDTheme());
			}

			//XF: Change Color
			App.Current.Resources["NTopBackgroundColor"] = Color.FromHex(App.SysSColors.S4);
			App.Current.Resources["NTopForegroundColor"] = Color.FromHex(App.SysSColors.S5);
			App.Current.Resources["TabBarBackgroundColor"] = Color.FromHex(App.SysSColors.S6);
			App.Current.Resources["TabBarForegroundColor"] = Color.FromHex(App.SysSColors.S7);
			App.Current.Resources["TabBarUnselectedColor"] = Color.FromHex(App.SysSColors.S8);
			App.Current.Resources["TabBarTitleColor"] = Color.FromHex(App.SysSColors.S7);

			// This call is not awaited, so ApplySetting returns before the server replies, and the
			// alerts appear later.
			SubmitDataAsync(zt, zh);

		}

		private async System.Threading.Tasks.Task SubmitDataAsync(int zt, int zh) {
			string url = "https://www.newsportal.example/news/Sys/First/RenewUserSetting?Id=" + App.SysSetting.Id.ToString()
				+ "&zt=" + zt.ToString()
				+ "&zh=" + zh.ToString();

			var xl = await restService.GetYZMAsync(url);
			// Saved settings change only on Id 1, but the new theme stays applied even when the
			// update fails.
			if(xl.Id == 1) {
				//更新成功
				App.SysSetting.I1 = zt;
				App.SysSetting.I2 = zh;
				restService.SetSysTxt();
				await DisplayAlert("", "更新成功！", "确定");
				await Navigation.PopAsync();
			} else {
				await DisplayAlert("", "更新失败！", "确定");
			}
		}

		/// <summary>
		/// The pickers are reset from the saved indices each time the page appears.
		/// </summary>
		protected override void OnAppearing() {
			ztp.SelectedIndex = App.SysSetting.I1;
			zhp.SelectedIndex = App.SysSetting.I2;
		}

		void OnItemClicked(object sender, EventArgs e) {
			ApplySetting();
		}

	}
}
