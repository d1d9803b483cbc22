/*
 * Gives every API module a common way to build its route group and then add its own endpoints to
 * it. Carter calls AddRoutes, which builds options from the registered IApiModuleOptionsFactory
 * and lets the subclass adjust them in ConfigureModule. It then builds either a plain group or a
 * versioned group under an optional base path, applies the shared group conventions, and passes
 * the group to the subclass's AddEndpoints. Services a module needs are added separately through
 * RegisterModule.
 */
using Asp.Versioning;
using Asp.Versioning.Builder;
using Carter;
using GallaTor.Extensions;
using GallaTor.Web.Api.Startup;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using SharpGrip.FluentValidation.AutoValidation.Endpoints.Extensions;
using System.Diagnostics.CodeAnalysis;

namespace GallaTor.Web.Api;

public abstract class BaseApiModule : CarterModule, IApiModule
{
    /// <summary>
    /// Route segment for this module, placed after the base path and version segment; it also
    /// prefixes every tag built by BuildTag.
    /// </summary>
    private readonly string _baseModuleRoute;
    /// <summary>
    /// Not readonly because AddRoutes fills in the default version when the constructor received
    /// none.
    /// </summary>
    private int[] _versions;

    protected abstract void AddEndpoints(RouteGroupBuilder moduleGroup);

    protected BaseApiModule([StringSyntax("Route")] string baseModuleRoute, params int[] versions)
    {
        _baseModuleRoute = baseModuleRoute;
        _versions = versions;
    }

    /// <summary>
    /// Sealed, so subclasses cannot change the build order and must use ConfigureModule and
    /// AddEndpoints instead.
    /// </summary>
    public sealed override void AddRoutes(IEndpointRouteBuilder app)
    {
        var factory = app.ServiceProvider.GetRequiredService<IApiModuleOptionsFactory>();        
        var options = factory.Create();
        // Runs before any group is built, so option changes made by a subclass take effect on the
        // routes it gets.
        ConfigureModule(options);

        RouteGroupBuilder grpBuilder;

        if (options.EnableApiVersionning)
        {
            if (_versions.Length == 0)
            {
                // With no versions given, the array becomes just the default, e.g. [] and a
                // default of 1 gives [1], so the module is still served under v1.
                _versions = [.. _versions.Append(options.DefaultApiVersion)];
            }
            grpBuilder = BuildVersionedGroupRoute(app, options);
        }
        else
        {
            grpBuilder = BuildGroupRoute(app, options);
        }

        // Called last, so every endpoint the subclass maps inherits the group's prefix, version
        // set, and conventions.
        AddEndpoints(grpBuilder);
    }

    internal IServiceCollection RegisterModule(IServiceCollection services)
    {
        // Api->Surcharge des services additionels (services, middlewares, ...) nécessaires au bon fonctionmenet du module.
        return RegisterAdditionnalServices(services);
    }

    protected virtual void ConfigureModule(ApiModuleOptions options)
    {
    }

    protected virtual IServiceCollection RegisterAdditionnalServices(IServiceCollection services)
    {
        return services;
    }

    /// <summary>
    /// Joins the route passed through ToTitleCase, a colon, and the given tag, so tags from the
    /// same module group together.
    /// </summary>
    protected string BuildTag(string tag)
    {
        return $"{_baseModuleRoute.ToTitleCase()}:{tag}";
    }
    
    /// <summary>
    /// Conventions set on the group apply to every endpoint later mapped in it;
    /// RequireAuthorization with no arguments uses the default policy.
    /// </summary>
    private static RouteGroupBuilder BuildGroupRouteOptions(RouteGroupBuilder grpBuilder, ApiModuleOptions options)
    {
        if (options.EnableOpenApi)
        {
            grpBuilder.WithOpenApi();
        }

        if (options.EnableFluentAutoValidation)
        {
            grpBuilder.AddFluentValidationAutoValidation();
        }

        if (options.RequireAuthorization)
        {
            grpBuilder.RequireAuthorization();
        }

        return grpBuilder;
    }

    private RouteGroupBuilder BuildGroupRoute(IEndpointRouteBuilder app, ApiModuleOptions options)
    {
        // Base group
        RouteGroupBuilder baseModuleGrpBuilder;
        if (string.IsNullOrEmpty(options.BasePath))
        {
            baseModuleGrpBuilder = app.MapGroup(_baseModuleRoute);
        }
        else
        {
            baseModuleGrpBuilder = app.MapGroup(options.BasePath)
                                       .MapGroup(_baseModuleRoute);
        }

        return BuildGroupRouteOptions(baseModuleGrpBuilder, options);
    }

    private RouteGroupBuilder BuildVersionedGroupRoute(IEndpointRouteBuilder app, ApiModuleOptions options)
    {
        // Every declared version goes into one set, and ReportApiVersions makes responses
        // advertise the supported versions.
        var apiVersionBuilder = app.NewApiVersionSet();
        foreach (var version in _versions)
        {
            apiVersionBuilder.HasApiVersion(new ApiVersion(version));
        }

        var apiVersionSetBuilder = apiVersionBuilder.ReportApiVersions()
                                                    .Build();

        RouteGroupBuilder baseModuleGrpBuilder;

        if (string.IsNullOrEmpty(options.BasePath))
        {
            baseModuleGrpBuilder = app.MapGroup("v{version:apiVersion}")
                                       .MapGroup(_baseModuleRoute)
                                       .WithApiVersionSet(apiVersionSetBuilder);
        }
        else
        {
            // With BasePath "api", route "admin" and version 1, endpoints resolve under
            // api/v1/admin/...; the apiVersion constraint reads the version from that segment.
            baseModuleGrpBuilder = app.MapGroup(options.BasePath)
                                       .MapGroup("v{version:apiVersion}")
                                       .MapGroup(_baseModuleRoute)
                                       .WithApiVersionSet(apiVersionSetBuilder);
        }

        return BuildGroupRouteOptions(baseModuleGrpBuilder, options);
    }
}
