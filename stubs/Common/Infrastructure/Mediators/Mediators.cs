// Stand-in for Common.Infrastructure.Mediators (outside framework): working replacement, the registry of command containers and the command groups the library binds.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators
{
    /// <summary>
    /// The process-wide registry of command containers. The host registers each container once;
    /// GetMediator returns the registered container that implements the asked type.
    /// </summary>
    public class CommandMediatorContainer
    {
        private readonly List<object> _mediators = new List<object>();

        public static CommandMediatorContainer Instance { get; } = new CommandMediatorContainer();

        public void Register(object mediatorContainer)
        {
            lock (_mediators)
            {
                _mediators.Add(mediatorContainer);
            }
        }

        public T GetMediator<T>()
        {
            lock (_mediators)
            {
                var mediator = _mediators.OfType<T>().FirstOrDefault();
                if (mediator == null)
                {
                    throw new InvalidOperationException($"No command mediator container is registered for {typeof(T).Name}.");
                }

                return mediator;
            }
        }
    }

    /// <summary>
    /// The command groups shared by the host and the library.
    /// </summary>
    public interface ICommonCommandMediatorContainer
    {
        FilesCommandManager FilesCommands { get; }

        HistoryCommandManager HistoryCommands { get; }

        ImageCommandManager ImageCommands { get; }

        MaskCommandManager MaskCommands { get; }

        ModesCommandManager ModesCommands { get; }

        PanelsVisibiltyCommandManager PanelsVisibilityCommands { get; }

        ToolsCommandManager ToolsCommands { get; }

        FilesModel FilesModel { get; }
    }

    /// <summary>
    /// What the host's open dialog chose: image paths for the image view, or document files.
    /// </summary>
    public class FilesModel
    {
        public bool IsImageView { get; set; }

        public List<string> OpenImagePaths { get; set; }

        public List<string> OpenDocFiles { get; set; } = new List<string>();
    }

    public class FilesCommandManager
    {
        public CommandMediator Open { get; } = new CommandMediator();

        public CommandMediator Close { get; } = new CommandMediator();

        public CommandMediator Export { get; } = new CommandMediator();

        public CommandMediator ExportToPlugin { get; } = new CommandMediator();

        public CommandMediator Email { get; } = new CommandMediator();

        public CommandMediator SmugMug { get; } = new CommandMediator();

        public CommandMediator FiveHundredPx { get; } = new CommandMediator();

        public CommandMediator Print { get; } = new CommandMediator();
    }

    public abstract class MaskCommandManager
    {
        public abstract CommandMediator ClearMask { get; protected set; }

        public abstract CommandMediator InvertMask { get; protected set; }

        public abstract CommandMediator FillMask { get; protected set; }

        public abstract CommandMediator CopyMask { get; protected set; }

        public abstract CommandMediator PasteMask { get; protected set; }

        public abstract CommandMediator ShowMask { get; protected set; }

        public abstract CommandMediator HideMask { get; protected set; }

        public abstract CommandMediator SwitchMaskVisibility { get; protected set; }
    }

    public abstract class ToolsCommandManager
    {
        public abstract CommandMediator Brush { get; protected set; }

        public abstract CommandMediator Crop { get; protected set; }

        public abstract CommandMediator Move { get; protected set; }

        public abstract CommandMediator Gradient { get; protected set; }

        public abstract CommandMediator Radial { get; protected set; }

        public abstract CommandMediator CloneNStamp { get; protected set; }

        public abstract CommandMediator Erase { get; protected set; }

        public abstract CommandMediator Transform { get; protected set; }

        public abstract CommandMediator ColorPicker { get; protected set; }

        public abstract CommandMediator ShowHideClipping { get; protected set; }
    }

    /// <summary>
    /// Push calls every current subscriber with the value, in subscription order.
    /// </summary>
    public class EventMediatorEvent<T> : IEventMediatorEvent<T>
    {
        private readonly List<Action<T>> _handlers = new List<Action<T>>();

        public void Push(T value)
        {
            Action<T>[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
            }

            foreach (var handler in handlers)
            {
                handler(value);
            }
        }

        /// <summary>
        /// Disposing the returned subscription removes the handler.
        /// </summary>
        public IEventSubscription Subscribe(Action<T> handler)
        {
            lock (_handlers)
            {
                _handlers.Add(handler);
            }

            return new Subscription(() =>
            {
                lock (_handlers)
                {
                    _handlers.Remove(handler);
                }
            });
        }

        private sealed class Subscription : IEventSubscription
        {
            private Action _unsubscribe;

            public Subscription(Action unsubscribe)
            {
                _unsubscribe = unsubscribe;
            }

            public void Dispose()
            {
                _unsubscribe?.Invoke();
                _unsubscribe = null;
            }
        }
    }
}
