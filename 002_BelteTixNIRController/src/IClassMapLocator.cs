/*
 * A registry of class mappings that looks them up by type, with or without a version. AddMapping
 * registers a map for a version range that defaults to 0 through 99.99.
 */
using System;

namespace BelteTix.NIR.Controller
{
	public interface IClassMapLocator
	{
		Helper.ClassConfiguration<T> GetMappingOfType<T>();
		Helper.ClassConfiguration<T> GetMappingOfType<T>(double version);

		IClassConfiguration GetMappingOfType(Type type);
		IClassConfiguration GetMappingOfType(Type type, double version);

		bool ContainsMapping<T>();
		bool ContainsMapping(Type type);

		void AddMapping<T>(Helper.ClassConfiguration<T> map, double minVersion = 0, double maxVersion = 99.99);
	}
}
