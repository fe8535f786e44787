/*
 * Default assistant manager with no support: IsSupported is false, IsEnabled follows it, and
 * RequestAuthorization completes with false. Subclasses can override these members and call
 * OnAuthorizationChanged to raise AuthorizationChanged.
 */
using System;
using System.Threading.Tasks;

namespace Gandalf.Managers.AIAssistantManager
{
    public class AIAssistantManager : IAIAssistantManager
    {
        public virtual bool IsSupported { get { return false; } }
        public virtual bool IsEnabled { get { return IsSupported; } }

        public virtual Task<bool> RequestAuthorization()
        {
            return Task.FromResult(false);
        }

        public event EventHandler AuthorizationChanged;

        protected void OnAuthorizationChanged()
        {
            AuthorizationChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
