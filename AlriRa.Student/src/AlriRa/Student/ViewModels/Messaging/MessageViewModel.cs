/*
 * Fetches a TRTC user signature from the gateway, stores it through DataManager, then logs into
 * the IM service and sets the static IsIMLogined flag on success. GetUserSig starts the chain, and
 * neither step can be awaited, so callers learn of success only by reading IsIMLogined.
 */
using AlriRa.Logger;
using AlriRa.Net;
using AlriRa.Net.Gateways;
using AlriRa.QCloud.TIM;
using AlriRa.QCloud.TIM.LiveMessaging;
using AlriRa.Student.Models.Lessoning;
using AlriRa.Student.Models.Message;
using AlriRa.Student.Net.Http;
using AlriRa.Student.ViewModels.Lessoning;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Student.ViewModels.Messaging
{ public sealed class MessageViewModel
	{ public static bool IsIMLogined;

		/// <summary>
		/// Being async void, this method catches its own exceptions, and a retry is a fresh call
		/// rather than a loop.
		/// </summary>
		public static async void GetUserSig(int retries = 0)
		{ try
			{ var result = await GatewayFactory.GetAsync<TRTCInfo>(URLs.Live.GetUserSig).ConfigureAwait(false);
				if (result.IsSuccess)
				{ var data = result.Data;
					// A success response with null Data ends the chain silently, with no log and
					// no retry.
					if (data != null)
					{ DataManager.Instance.Upgrade(data);

						// This call is not awaited, so GetUserSig returns while the login is still
						// pending.
						InitIMAsync(data.SDKAppId, data.UserId, data.UserSign);
						return;
					}
				}
				else
				{ Log<Default>.Error($"获取 UserSig 密钥时发生错误：{result.Message}");
					// A failed response retries up to three times, 512 ms apart; an exception,
					// a null Data or the last failed retry ends the chain.
					if (retries < 3)
					{ await Task.Delay(512).ConfigureAwait(false);
						GetUserSig(retries + 1);
					}
					return;
				}
			} catch (Exception ex)
			{ Log<Default>.Error($"获取 UserSig 密钥时产生异常", ex);
			}
		}

		private static async void InitIMAsync(ulong sid, string uid, string userSign)
		{
			try
			{
				var tryCount = 0;
				// Each false result waits 512 ms before the next attempt, so three failures leave
				// IsIMLogined false without logging anything.
				while (tryCount < 3)
				{
					if (await TIManager.LoginAsync(sid, uid, userSign).ConfigureAwait(false))
					{
						// Nothing in this class ever sets IsIMLogined back to false.
						IsIMLogined = true;
						break;
					}
					else
						await Task.Delay(512).ConfigureAwait(false);
					tryCount++;
				}
			}
			catch (Exception e)
			{
				Log<Default>.Error("登录IM出错:", e);
			}
		}

	}
}
