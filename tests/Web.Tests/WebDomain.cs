using System;
using System.IO;

/// <summary>
/// Makes Mono read this domain's config through System.Web from Web.config in the output folder;
/// it must run before System.Web is first used, or Mono's config reading throws NullReferenceException in this and later tests.
/// </summary>
static class WebDomain
{
	static WebDomain()
	{
		AppDomain d = AppDomain.CurrentDomain;
		d.SetData(".appPath", d.BaseDirectory.TrimEnd('/') + "/");
		d.SetData(".appVPath", "/");
		d.SetData(".appId", "WebTests");
		d.SetData(".hostingVirtualPath", "/");
		d.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
		d.SetData(".:!MonoAspNetHostedApp!:.", "yes");
	}

	public static void Setup() { }
}
