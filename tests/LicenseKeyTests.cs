using System;
using System.Text;
using Microsoft.Win32;
using Ralvanex.NextScreen;
using Xunit;

namespace NextScreen.Tests
{
	/// <summary>
	/// ライセンスキーの判定（製品に含まれる試用キーで確認する）
	/// </summary>
	public class LicenseKeyTests
	{
		private const string TrialKey = "NSETR-37U7F-37U7F-37U7F-37U7F";
		private const string InitKey = "SOFTWARE\\Ralvanex\\NextScreen\\Editor\\Init";

		// 試用開始日をレジストリに置いたうえで判定し、元の値に戻す
		private static bool CheckWithStartDate(DateTime? start, out LicenseKey lk)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(InitKey);
			object saved = key.GetValue("iKey");
			try
			{
				if(start.HasValue)
				{
					key.SetValue("iKey", Convert.ToBase64String(Encoding.ASCII.GetBytes(start.Value.ToString("yyyy-MM-dd"))));
				}
				else
				{
					key.DeleteValue("iKey", false);
				}
				lk = new LicenseKey(LicenseKey.NextScreenApp.Editor);
				return lk.CheckKey(TrialKey, true);
			}
			finally
			{
				if(saved != null) key.SetValue("iKey", saved);
				else key.DeleteValue("iKey", false);
			}
		}

		[Fact]
		public void TrialKeyIsAcceptedWithinItsThirtyDays()
		{
			LicenseKey lk;
			Assert.True(CheckWithStartDate(null, out lk));
			Assert.True(lk.Trial);
			Assert.Equal(NextScreenDefine.Grades.Standard, lk.Grade);
			Assert.True(CheckWithStartDate(DateTime.Now.AddDays(-29), out lk));
		}

		[Fact]
		public void TrialKeyIsRefusedAfterThirtyDays()
		{
			LicenseKey lk;
			Assert.False(CheckWithStartDate(DateTime.Now.AddDays(-31), out lk));
			Assert.Equal("このライセンスキーは有効期限切れです。", lk.ErrorMessage);
		}

		[Fact]
		public void WrongKeyIsRefused()
		{
			LicenseKey lk = new LicenseKey(LicenseKey.NextScreenApp.Editor);
			Assert.False(lk.CheckKey("NSETR-00000-00000-00000-00000", true));
			Assert.Equal("このライセンスキーは正しくありません。", lk.ErrorMessage);
		}
	}
}
