/*
 * Sets each generated OpenAPI operation id to its action method name with a lowered first letter,
 * e.g. GetItems becomes getItems; returning true keeps the operation.
 */
using System;
using NSwag;
using NSwag.Generation.Processors;
using NSwag.Generation.Processors.Contexts;

namespace FendaVia.Influx.Instance
{
    class FlattenOperationsProcessor : IOperationProcessor
    {
        public bool Process(OperationProcessorContext context)
        {
            OpenApiOperation operation = context.OperationDescription.Operation;

            operation.OperationId = char.ToLowerInvariant(context.MethodInfo.Name[0]) + context.MethodInfo.Name.Substring(1);

            return true;
        }
    }
}
