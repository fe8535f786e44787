/*
 * Fluent helper that registers AI assistant services in the MvvmCross IoC container according to
 * one enabled flag chosen at Create. When enabled, the manager type named by string is constructed
 * and registered together with the command manager and the controller, and shortcut managers are
 * registered. When disabled, only the base AIAssistantManager is registered as the manager, and
 * the shortcut methods do nothing. Each Register method returns the same factory, so calls can be
 * chained.
 */
using System;
using MvvmCross;
using MvvmCross.IoC;

namespace Gandalf.Managers.AIAssistantManager
{
    public class AIAssistantFactory
    {
        protected bool _enabled;

        private AIAssistantFactory()
        {
        }

        public static AIAssistantFactory Create(bool enabled)
        {
            return new AIAssistantFactory()
            {
                _enabled = enabled,
            };
        }

        private IAIAssistantManager CreateInstance<TAIAssistantManager>() where TAIAssistantManager : class, IAIAssistantManager
        {
            return Mvx.IoCProvider.IoCConstruct<TAIAssistantManager>();
        }

        private IAIAssistantManager CreateInstance(Type type)
        {
            return Mvx.IoCProvider.IoCConstruct(type) as IAIAssistantManager;
        }

        public AIAssistantFactory RegisterIAIAssistantManager(string typeName)
        {
            Type type = Type.GetType(typeName);
            // When disabled, the base AIAssistantManager is registered, whose IsSupported is
            // false, so consumers still find a manager to resolve.
            IAIAssistantManager aiAssistantManager = _enabled ? CreateInstance(type) : CreateInstance<AIAssistantManager>();
            Mvx.IoCProvider.RegisterSingleton(aiAssistantManager);

            // The manager is registered first and the command manager before the controller,
            // because the controller's constructor takes both and subscribes to the manager.
            if (_enabled)
            {
                Mvx.IoCProvider.ConstructAndRegisterSingleton<IAIAssistantCommandManager, AIAssistantCommandManager>();
                Mvx.IoCProvider.ConstructAndRegisterSingleton<IAIAssistantController, AIAssistantController>();
            }
            return this;
        }

        public AIAssistantFactory RegisterIAIShortcutManager<TAIShortcutManager>() where TAIShortcutManager : class, IAIShortcutManager
        {
            if (_enabled)
            {
                Mvx.IoCProvider.ConstructAndRegisterSingleton<IAIShortcutManager, TAIShortcutManager>();
            }
            return this;
        }

        private AIAssistantFactory RegisterIAIShortcutManager(Type type)
        {
            if (_enabled)
            {
                // Registered as a factory, so the named type is constructed when the singleton is
                // first resolved.
                Mvx.IoCProvider.RegisterSingleton<IAIShortcutManager>(() => Mvx.IoCProvider.IoCConstruct(type) as IAIShortcutManager);
            }
            return this;
        }

        public AIAssistantFactory RegisterIAIShortcutManager<TPlatform>(string typeName) where TPlatform : class, IAIShortcutManager
        {
            if (_enabled)
            {
                RegisterIAIShortcutManager(Type.GetType(typeName));
                // Also exposes the same instance under the platform type TPlatform, cast from the
                // IAIShortcutManager singleton when it is first resolved.
                Mvx.IoCProvider.LazyConstructAndRegisterSingleton<TPlatform>(() => Mvx.IoCProvider.GetSingleton<IAIShortcutManager>() as TPlatform);
            }
            return this;
        }
    }
}
