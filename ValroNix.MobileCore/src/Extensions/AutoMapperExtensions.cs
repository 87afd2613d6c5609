/*
 * Extensions over the static AutoMapper configuration: one marks as ignored every destination
 * member that the registered map leaves unmapped, the other copies an updated object's values onto
 * an existing instance.
 */
using AutoMapper;
using System;
using System.Linq;

namespace ValroNix.MobileCore.Extensions
{
    public static class AutoMapperExtensions
    {
        public static IMappingExpression<TSource, TDestination>
            IgnoreAllNonExisting<TSource, TDestination>
                (this IMappingExpression<TSource, TDestination> expression)
        {
            var sourceType = typeof(TSource);
            var destinationType = typeof(TDestination);

            // First throws when the static configuration holds no map for this source and
            // destination pair.
            var existingMaps = Mapper.Configuration.GetAllTypeMaps().First
            (x => x.SourceType.Equals(sourceType) && x.DestinationType.Equals(destinationType));

            foreach (var property in existingMaps.GetUnmappedPropertyNames())
            {
                expression.ForMember(property, opt => opt.Ignore());
            }
            return expression;
        }

        public static void Remap<T>(this T current, T updated)
        {
            // A null update leaves current unchanged.
            if (updated == null)
                return;

            Mapper.Map(updated, current);
        }

    }

}
