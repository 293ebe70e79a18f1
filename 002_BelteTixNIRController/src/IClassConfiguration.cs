/*
 * Describes a class-level byte mapping: a list of per-property configurations plus whole-object
 * conversion to and from byte arrays. The generic form adds typed overloads.
 */
using System;
using System.Collections.Generic;

namespace BelteTix.NIR.Controller
{
	public interface IClassConfiguration
	{
		List<IPropertyConfiguration> PropertyConfigurationsList { get; }
		object ObjectFrom(byte[] bytes);
		byte[] ByteStreamFrom(object target);
		Type BaseType { get; }
		int ByteSize { get; set; }
		IClassMapLocator ClassMapLocator { get; set; }
	}

	public interface IClassConfiguration<T> : IClassConfiguration
	{
		T ObjectFrom(byte[] bytes);
		byte[] ByteStreamFrom(T target);
	}
}
