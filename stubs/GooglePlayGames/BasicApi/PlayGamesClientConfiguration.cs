// Stand-in for Google Play Games' GooglePlayGames.BasicApi.PlayGamesClientConfiguration and its Builder.
// Only the invitation delegate matters here; the OAuth scope and auth-code request have no stand-in effect.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public InvitationReceivedDelegate InvitationDelegate { get; private set; }

        PlayGamesClientConfiguration(InvitationReceivedDelegate invitationDelegate)
        {
            InvitationDelegate = invitationDelegate;
        }

        public class Builder
        {
            InvitationReceivedDelegate invitationDelegate;

            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
            {
                this.invitationDelegate = invitationDelegate;
                return this;
            }

            public Builder AddOauthScope(string scope)
            {
                return this;
            }

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(invitationDelegate);
            }
        }
    }
}
