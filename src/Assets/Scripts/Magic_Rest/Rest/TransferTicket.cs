using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
    /// <summary>
    /// Transfers tickets for the current pot, signed with an MD5 key.
    /// </summary>
    public class TransferTicket : NetworkRequest
    {
        private string _accessToken;
        private string _amount;
        private string _md5Salt;
        private string _userId;

        public TransferTicket(REST restType, string url, string accessToken, string md5Salt, string userId, string amount, bool needToken = true) : base(restType, url, needToken)
        {
            //Initialized fields for every rest
            _accessToken = accessToken;
            _md5Salt = md5Salt;
            _userId = userId;
            _amount = amount;
        }

        protected override void Initialize()
        {
            //Enter the rest api field here
            AddField("token", _accessToken);
            AddField("amount", _amount);
            // The hash order is user id, salt, product name, _appId, amount. _appId is not
            // declared in this class. The product literal must match the productName field.
            string md5 = (MD5Core.GetHashString(_userId + _md5Salt + "talnetro-games-19" + _appId + _amount)).ToLower();
            AddField("key", md5);
            AddField("productName", "talnetro-games-19");
            AddField("platform", Constants.PLATFORM);
            // A null or empty pot id is sent as "void-pot", matching GetAvgTickets.
            if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == string.Empty)
            {
                AddField("potName", "void-pot");
            } else
            {
                AddField("potName", Pots.Instance.CurrentPot.PotId);
            }
        }

        //When the call comes back with a 200 OK
        protected override void ResponseStatus200()
        {
            //	_responseCode serves as a subset custom response code. The response code is placed in rest service.

            //For example we give different response code to User name taken (1), Password wrong (2), E-mail taken (3)

            //This checks if the response is the first one.
            if (_responseCode == 0)
            {
                //We use the once call succeed to to succeed the call
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            } else
            {
                Failed();
            }
        }

        //Response Status 412 Precondition Failed (response from the rest server when the request fails)
        protected override void ResponseStatus412()
        {
            Failed();
        }

        //Response Status failed (response from the rest server when the request fails)
        protected override void ResponseStatusFailed()
        {
            Failed();
        }

        //When there is no internet and the game can't call the rest service
        protected override void ResponseStatusNoInternet()
        {
            // Shows its own no-internet popup and reports failure only on dismiss.
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"),
                null, null, (type) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                }, null, TextAnchor.UpperCenter);
        }

        //for request that you need to show special messages. what I use for my project.
        private void Failed()
        {
            // Every other failure shows the generic error. OnCallFailed fires after dismissal.
            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_problem"),
                null, null,
                (data) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                }, null, TextAnchor.UpperCenter);
        }
    }
}
