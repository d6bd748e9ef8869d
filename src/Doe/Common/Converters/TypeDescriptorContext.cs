/*
 * Supplies a fixed instance and property descriptor to type converters and editors through
 * ITypeDescriptorContext. Changes are always allowed and no services are offered. The container is
 * taken from the instance's site when the instance is a sited component.
 */
using System;
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
	public class TypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
	{
		private object _oInstance;
		private PropertyDescriptor _propertyDescriptor;

		public TypeDescriptorContext(object oInstance, PropertyDescriptor propertyDescriptor)
		{
			_oInstance = oInstance;
			_propertyDescriptor = propertyDescriptor;
		}

		void ITypeDescriptorContext.OnComponentChanged()
		{
			GlobalizedObject globalized = Instance as GlobalizedObject;
			if (globalized != null)
			{
				// After a change, a GlobalizedObject instance is told its properties were updated,
				// with this context as the sender; other instances get no notification.
				globalized.OnPropertiesUpdated(this, EventArgs.Empty);
			}
		}

		bool ITypeDescriptorContext.OnComponentChanging()
		{
			return true;
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			return null;
		}

		public object Instance
		{
			get { return _oInstance; }
			// Settable, so one context can be pointed at another object while keeping the same
			// descriptor.
			set { _oInstance = value; }
		}

		public PropertyDescriptor PropertyDescriptor
		{
			get { return _propertyDescriptor; }
		}

		IContainer ITypeDescriptorContext.Container
		{
			get
			{
				IComponent component = _oInstance as IComponent;
				if (component != null)
				{
					ISite site = component.Site;
					if (site != null)
					{
						return site.Container;
					}
				}
				return null;
			}
		}

		object ITypeDescriptorContext.Instance
		{
			get { return _oInstance; }
		}

		PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
		{
			get { return _propertyDescriptor; }
		}
	}
}
