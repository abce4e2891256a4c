using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper.Configuration;

namespace AutoMapper
{
    /// <summary>
    /// Older AutoMapper's options of one destination member, given on the source alone.
    /// </summary>
    public interface IMemberConfigurationExpression<TSource>
    {
        void MapFrom<TMember>(Func<TSource, TMember> sourceMember);

        void Ignore();
    }

    /// <summary>
    /// The static map creation of AutoMapper before 5.0, on AutoMapper 8: Mapper.CreateMap&lt;S, D&gt;()
    /// adds the map to one shared configuration, and the static Mapper.Map calls use every map
    /// created so far, with the options (ForMember, Ignore, ...) set on it after CreateMap returned.
    /// The configuration is built again on the first Map after a CreateMap. A map not created is made on the
    /// first Map as before 5.0: by name, leaving unmatched destination members as they are.
    /// </summary>
    public static class StaticMapperCompatibility
    {
        private static readonly object sync = new object();
        private static readonly MapperConfigurationExpression configuration = new MapperConfigurationExpression { ValidateInlineMaps = false };
        private static readonly DeferredMapper mapper = new DeferredMapper();

        extension(Mapper)
        {
            public static IMappingExpression<TSource, TDestination> CreateMap<TSource, TDestination>()
            {
                lock (sync)
                {
                    var expression = configuration.CreateMap<TSource, TDestination>();
                    mapper.Invalidate();
                    // Mapper.Instance has no public setter; the static Map methods read it.
                    typeof(Mapper).GetProperty("Instance").GetSetMethod(true).Invoke(null, new object[] { mapper });
                    return expression;
                }
            }
        }

        /// <summary>
        /// Older AutoMapper's UseValue: the member always gets this value.
        /// </summary>
        public static void UseValue<TSource, TDestination, TMember>(this IMemberConfigurationExpression<TSource, TDestination, TMember> member, TMember value)
        {
            member.MapFrom(source => value);
        }

        /// <summary>
        /// Older AutoMapper's ForMember taking member options on the source alone (passed as method groups): the
        /// options are recorded, then handed on to AutoMapper's own ForMember.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> ForMember<TSource, TDestination>(this IMappingExpression<TSource, TDestination> map,
            Expression<Func<TDestination, object>> destinationMember, Action<IMemberConfigurationExpression<TSource>> memberOptions)
        {
            var options = new MemberOptions<TSource>();
            memberOptions(options);
            return map.ForMember(destinationMember, member =>
            {
                if (options.Ignored)
                {
                    member.Ignore();
                }
                else
                {
                    member.MapFrom((source, destination) => options.Value(source));
                }
            });
        }

        private class MemberOptions<TSource> : IMemberConfigurationExpression<TSource>
        {
            public bool Ignored { get; private set; }

            public Func<TSource, object> Value { get; private set; }

            public void MapFrom<TMember>(Func<TSource, TMember> sourceMember)
            {
                Value = source => sourceMember(source);
            }

            public void Ignore()
            {
                Ignored = true;
            }
        }

        /// <summary>
        /// Hands every call to a mapper built from the shared configuration as it stands.
        /// </summary>
        private class DeferredMapper : IMapper
        {
            private IMapper current;

            public void Invalidate()
            {
                current = null;
            }

            private IMapper Current
            {
                get
                {
                    lock (sync)
                    {
                        return current ?? (current = new MapperConfiguration(configuration).CreateMapper());
                    }
                }
            }

            public IConfigurationProvider ConfigurationProvider
            {
                get { return Current.ConfigurationProvider; }
            }

            public Func<Type, object> ServiceCtor
            {
                get { return Current.ServiceCtor; }
            }

            public TDestination Map<TDestination>(object source)
            {
                return Current.Map<TDestination>(source);
            }

            public TDestination Map<TDestination>(object source, Action<IMappingOperationOptions> opts)
            {
                return Current.Map<TDestination>(source, opts);
            }

            public TDestination Map<TSource, TDestination>(TSource source)
            {
                return Current.Map<TSource, TDestination>(source);
            }

            public TDestination Map<TSource, TDestination>(TSource source, Action<IMappingOperationOptions<TSource, TDestination>> opts)
            {
                return Current.Map(source, opts);
            }

            public TDestination Map<TSource, TDestination>(TSource source, TDestination destination)
            {
                return Current.Map(source, destination);
            }

            public TDestination Map<TSource, TDestination>(TSource source, TDestination destination, Action<IMappingOperationOptions<TSource, TDestination>> opts)
            {
                return Current.Map(source, destination, opts);
            }

            public object Map(object source, Type sourceType, Type destinationType)
            {
                return Current.Map(source, sourceType, destinationType);
            }

            public object Map(object source, Type sourceType, Type destinationType, Action<IMappingOperationOptions> opts)
            {
                return Current.Map(source, sourceType, destinationType, opts);
            }

            public object Map(object source, object destination, Type sourceType, Type destinationType)
            {
                return Current.Map(source, destination, sourceType, destinationType);
            }

            public object Map(object source, object destination, Type sourceType, Type destinationType, Action<IMappingOperationOptions> opts)
            {
                return Current.Map(source, destination, sourceType, destinationType, opts);
            }

            public IQueryable<TDestination> ProjectTo<TDestination>(IQueryable source, object parameters = null, params Expression<Func<TDestination, object>>[] membersToExpand)
            {
                return Current.ProjectTo(source, parameters, membersToExpand);
            }

            public IQueryable<TDestination> ProjectTo<TDestination>(IQueryable source, IDictionary<string, object> parameters, params string[] membersToExpand)
            {
                return Current.ProjectTo<TDestination>(source, parameters, membersToExpand);
            }
        }
    }
}
