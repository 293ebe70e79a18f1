/*
 * NHibernate interceptor that makes sessions build entities as data-binding proxies and report
 * those proxies under their underlying entity name. Instantiate resolves the class name to a Type,
 * creates the proxy, and sets its identifier through SessionFactory metadata, so SessionFactory
 * must be assigned first. GetEntityName reads the marker interface's TypeName, so NHibernate
 * treats the proxy as its real entity.
 */
using System;
using Castle.DynamicProxy;
using NHibernate;

namespace BelteTix.NIR.Core.Proxy
{
    public class NHibernateDataBindingInterceptor : EmptyInterceptor
    {
        public ISessionFactory SessionFactory { get; set; }

        public override object Instantiate(string clazz, object id)
        {
            // Type.GetType with a name that is not assembly-qualified only searches the calling
            // assembly and mscorlib. A null result falls back to NHibernate's default
            // instantiation.
            var type = Type.GetType(clazz);

            if (type != null)
            {
                var instance = Create(type);
                SessionFactory.GetClassMetadata(clazz).SetIdentifier(instance, id);
                return instance;
            }
           
            return base.Instantiate(clazz, id);
        }

        public override string GetEntityName(object entity)
        {
            var markerInterface = entity as DataBindingFactory.IMarkerInterface;
            if (markerInterface != null)
            {
                return markerInterface.TypeName;
            }

            return base.GetEntityName(entity);
        }

        public static object Create(Type type)
        {
            // Creates a new ProxyGenerator on each call, unlike the shared one in
            // DataBindingFactory. The interfaces and interceptor are the same.
            var generate = new ProxyGenerator();
            return generate.CreateClassProxy(type, new[] { typeof(System.ComponentModel.INotifyPropertyChanged), typeof(DataBindingFactory.IMarkerInterface) }, new DataBindingFactory.NotifyPropertyChangedInterceptor(type.FullName));
        }
    }
}
