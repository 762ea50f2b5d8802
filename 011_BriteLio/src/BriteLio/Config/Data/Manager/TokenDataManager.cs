/*
 * Stores TokenConfig in one backend. Loading returns the backend data and saving writes the new
 * value. There is no external side, so SetExternalData does nothing.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Data.Backend.Token;
using BriteLio.Transport.Models.Authentication;

namespace BriteLio.Config.Data.Manager
{
	public class TokenDataManager : DataManagerBase<TokenConfig>, ITokenDataManager
	{
		private readonly ITokenDataBackend _dataBackend;

		#region ctor
		public TokenDataManager(ITokenDataBackend backend)
		{
			_dataBackend = backend;
		}
		#endregion

		#region DataManagerBase<TokenConfig> abstract methods and overrides
		protected override TokenConfig GetInternalData() => _dataBackend.LoadData();

		/// <summary>
		/// olddata is ignored, so every save writes newdata even when nothing changed.
		/// </summary>
		protected override void SetInternalData(TokenConfig newdata, TokenConfig olddata) => _dataBackend.SaveData(newdata);

        protected override void SetExternalData(TokenConfig newdata, TokenConfig olddata)
        {
            // do nothing
        }
        #endregion
    }
}
