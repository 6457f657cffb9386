using System;
using System.Collections.Generic;
using Belvinia;
using Belvinia.Entities;
using Belvinia.Managers;
using Belvinia.Services;

public partial class NetworkManagerUnity
{
    #region Receive/Send Gifts

    #region Receive gifts

    /// <summary>
    /// Counts the gift messages left for this profile, energy and social currency apart (one each
    /// a message), and deletes each counted one on the server, so a later start does not count it
    /// again. Before init, or when the messages cannot be read, the callback is not called.
    /// </summary>
    public void ReceiveGifts(Action<int, int> callback)
    {
        if (!this.IsInitiated)
        {
            return;
        }

        MessagesService.Instance.GetMyMessages(delegate(Message[] messages)
        {
            int energy = 0;
            int socialCurrency = 0;
            foreach (var message in messages)
            {
                if (message.body == currency_energy_gift)
                {
                    energy++;
                }
                else if (message.body == currency_social)
                {
                    socialCurrency++;
                }
                else
                {
                    continue;
                }
                MessagesService.Instance.Delete(message.id);
            }
            if (callback != null)
            {
                callback(energy, socialCurrency);
            }
        });
    }
    #endregion Receive gifts

    #region Send social currency

    /// <summary>
    /// ExternalPlayerID is the Facebook ID of the player to send to.
    /// </summary>
    public void SendSocialCurrencyToExternalUser()
    {
        this.SendGiftToFacebookUser(this.ExternalPlayerID, currency_social);
    }

    #endregion Send social currency

    #region Send energy gifts

    public void SendEnergyGiftToExternalUser(string facebookID)
    {
        this.SendGiftToFacebookUser(facebookID, currency_energy_gift);
    }

    /// <summary>
    /// Leaves the gift as a message to the newest profile with this Facebook ID, found as
    /// GetFacebookPVPFormation finds it. Nothing is sent before init, without an ID (an empty
    /// filter would match every profile) or when no profile has the ID.
    /// </summary>
    private void SendGiftToFacebookUser(string facebookID, string gift)
    {
        if (!this.IsInitiated || string.IsNullOrEmpty(facebookID))
        {
            return;
        }

        var criteria = new Criteria();
        criteria.Filters.AddSimpleValueFilter("FacebookID", facebookID);
        criteria.OrderBy = new Criteria.Ord { Field = "updated", Order = Criteria.Ord.SortOrders.desc };
        this.ProfilesService.Get<BelviniaGameProfile>(criteria, delegate(BelviniaGameProfile[] profiles)
        {
            if (profiles.Length > 0)
            {
                MessagesService.Instance.Create(profiles[0].id, gift, null);
            }
        });
    }

    #endregion Energy gifts

    #endregion Receive/Send Gifts

    #region Random Leaders

    public void GetRandomLeaders(uint limit, Action<List<PlayerEntity>> callback = null)
    {
    }

    #endregion Random Leaders
}
