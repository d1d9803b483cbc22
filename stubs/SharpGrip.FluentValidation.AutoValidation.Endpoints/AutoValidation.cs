// Working replacement for the SharpGrip.FluentValidation.AutoValidation.Endpoints package, which no registry
// here serves; written from its callers in this project. An endpoint filter validates each argument for which
// an IValidator<T> is registered and, on failure, answers the registered result factory's result.
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using SharpGrip.FluentValidation.AutoValidation.Endpoints.Results;

namespace SharpGrip.FluentValidation.AutoValidation.Endpoints.Results
{
    public interface IFluentValidationAutoValidationResultFactory
    {
        IResult CreateResult(EndpointFilterInvocationContext context, ValidationResult validationResult);
    }
}

namespace SharpGrip.FluentValidation.AutoValidation.Endpoints.Extensions
{
    public static class RouteGroupBuilderExtensions
    {
        public static RouteGroupBuilder AddFluentValidationAutoValidation(this RouteGroupBuilder builder)
        {
            builder.AddEndpointFilter(async (context, next) =>
            {
                var services = context.HttpContext.RequestServices;
                foreach (var argument in context.Arguments)
                {
                    if (argument is null
                        || services.GetService(typeof(IValidator<>).MakeGenericType(argument.GetType())) is not IValidator validator)
                    {
                        continue;
                    }

                    var result = await validator.ValidateAsync(new ValidationContext<object>(argument), context.HttpContext.RequestAborted);
                    if (!result.IsValid)
                    {
                        return services.GetRequiredService<IFluentValidationAutoValidationResultFactory>().CreateResult(context, result);
                    }
                }

                return await next(context);
            });
            return builder;
        }
    }
}
