using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using FendaVia.Em2s;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FendaVia.Influx.Instance.WebServices
{
    /// <summary>
    /// class Influx that allows to remove Microsoft's in-built services from being getting exposed for
    /// </summary>
    class InfluxFeatureControllerProvider : IApplicationFeatureProvider<ControllerFeature>
    {
        private readonly TypeInfo[] controllerTypeInfos;

        /// <summary>
        /// instantiates a new Influx ControllerFeature provider that allows to exclude exposing only
        /// some of the microsoft default services
        /// </summary>
        public InfluxFeatureControllerProvider(TypeInfo[] controllerTypeInfos)
        {
            this.controllerTypeInfos = controllerTypeInfos;
        }

        public void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)
        {
            // Clearing drops every controller MVC discovered from the application parts. Only the
            // types passed to the constructor are exposed, each once even if listed twice.
            feature.Controllers.Clear();

            controllerTypeInfos.ForEach(type =>
            {
                if (!feature.Controllers.Any(x => x.Equals(type)))
                {
                    feature.Controllers.Add(type);
                }
            });
        }
    }
}
