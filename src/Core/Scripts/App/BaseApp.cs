using System;
using System.Collections.Generic;

namespace Core
{
    public abstract class BaseApp : AppMono
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void LoadGame()
        {
            ConfigApp();
            SetAllServices();
            StartApp();
        }

        protected abstract void ConfigApp();

        protected abstract void SetAllServices();

        protected abstract void StartApp();

        protected void AddService(object service)
        {
            services[service.GetType()] = service;
        }

        public T Get<T>()
        {
            return (T)services[typeof(T)];
        }
    }
}
