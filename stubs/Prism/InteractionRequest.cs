// Stand-in for Prism's interaction requests (Prism is not served by the registry): only the members
// that LorveTec calls.
using System;

namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>A message for the user: a title and its content.</summary>
    public class Notification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    /// <summary>A message that asks the user to confirm.</summary>
    public class Confirmation : Notification
    {
    }

    /// <summary>Carries the Notification that a request was raised with.</summary>
    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(Notification context)
        {
            Context = context;
        }

        public Notification Context { get; }
    }

    /// <summary>Hands a Notification on to whoever listens to Raised.</summary>
    public class InteractionRequest<T> where T : Notification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context) => Raised?.Invoke(this, new InteractionRequestedEventArgs(context));
    }
}
