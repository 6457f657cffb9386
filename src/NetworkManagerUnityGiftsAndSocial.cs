using System;
using System.Collections.Generic;
using Belvinia.Entities;
using Belvinia.Managers;

public partial class NetworkManagerUnity
{
    #region Receive/Send Gifts

    #region Receive gifts

    public void ReceiveGifts(Action<int, int> callback)
    {
    }
    #endregion Receive gifts

    #region Send social currency

    public void SendSocialCurrencyToExternalUser()
    {
    }

    #endregion Send social currency

    #region Send energy gifts

    public void SendEnergyGiftToExternalUser(string facebookID)
    {
    }
    
    #endregion Energy gifts

    #endregion Receive/Send Gifts

    #region Random Leaders

    public void GetRandomLeaders(uint limit, Action<List<PlayerEntity>> callback = null)
    {
    }

    #endregion Random Leaders
}
