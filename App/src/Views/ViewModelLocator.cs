/*
 * Sets up the MvvmLight SimpleIoc container and hands view models to the views through properties.
 * The static constructor runs once, before the first use of the class. It points the common
 * service locator at SimpleIoc.Default, registers one shared database context with migration on
 * startup, and then registers the card-scan repository, the service and each view model. Main,
 * Citb, CourseSight and GetSimpleDialog unregister and re-register their type before resolving it,
 * so each call builds a new instance. The other properties return the instance cached on first
 * resolution.
 */
using System.Windows;
using System.Windows.Media.Effects;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using CalleTec.Data;
using System.Data.Entity;
using CalleTec.Data.Repository;
using CalleTec.Services;
using CalleTec.ViewModels.Windows;


namespace App.Views
{
	public sealed class ViewModelLocator
	{
		static ViewModelLocator()
		{
			ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
			// Clearing any earlier registration lets the factory registration below go through,
			// since SimpleIoc rejects a second factory for the same type.
			SimpleIoc.Default.Unregister<BRARIVELContext>();
			// SimpleIoc caches the instance the factory returns, so everything resolving
			// BRARIVELContext shares one context.
			SimpleIoc.Default.Register<BRARIVELContext>(() => new BRARIVELContext());
			// The initializer must be set before any context is used; the first database access
			// then applies pending migrations described by MigrationConfiguration.
			Database.SetInitializer(new MigrateDatabaseToLatestVersion<BRARIVELContext, MigrationConfiguration>());
			SimpleIoc.Default.Register<ICardScanRepository, CardScanRepository>();
			SimpleIoc.Default.Register<ICardScanService, CardScanService>();
			SimpleIoc.Default.Register<DashboardPageViewModel>();
			SimpleIoc.Default.Register<SettingsPageViewModel>();
			SimpleIoc.Default.Register<MainViewModel>();
			SimpleIoc.Default.Register<SimpleDialogViewModel>();
			SimpleIoc.Default.Register<CITBViewModel>();
			SimpleIoc.Default.Register<CourseSightViewModel>();
			SimpleIoc.Default.Register<CoreDataViewModel>();
			SimpleIoc.Default.Register<QualificationsViewModel>();
			SimpleIoc.Default.Register<ManualCheckPageViewModel>();
		}
		/// <summary>
		/// Empty, because creating any instance, such as a XAML resource, first triggers the static
		/// constructor that fills the container.
		/// </summary>
		public ViewModelLocator()
		{
		}
		public MainViewModel Main
		{
			get
			{
				// Unregistering drops the cached instance, so GetInstance below constructs a new
				// one, while its dependencies such as the shared context still come from the
				// cache.
				if (SimpleIoc.Default.IsRegistered<MainViewModel>())
				{
					SimpleIoc.Default.Unregister<MainViewModel>();
				}

				SimpleIoc.Default.Register<MainViewModel>();
				return ServiceLocator.Current.GetInstance<MainViewModel>();
			}
		}
		public CITBViewModel Citb
		{
			get
			{
				if (SimpleIoc.Default.IsRegistered<CITBViewModel>())
				{
					SimpleIoc.Default.Unregister<CITBViewModel>();
				}

				SimpleIoc.Default.Register<CITBViewModel>();
				return ServiceLocator.Current.GetInstance<CITBViewModel>();
			}
		}
		public CourseSightViewModel CourseSight
		{
			get
			{
				if (SimpleIoc.Default.IsRegistered<CourseSightViewModel>())
				{
					SimpleIoc.Default.Unregister<CourseSightViewModel>();
				}

				SimpleIoc.Default.Register<CourseSightViewModel>();
				return ServiceLocator.Current.GetInstance<CourseSightViewModel>();
			}
		}
		public SimpleDialogViewModel GetSimpleDialog()
		{
			if (SimpleIoc.Default.IsRegistered<SimpleDialogViewModel>())
			{
				SimpleIoc.Default.Unregister<SimpleDialogViewModel>();
			}

			SimpleIoc.Default.Register<SimpleDialogViewModel>();
			return ServiceLocator.Current.GetInstance<SimpleDialogViewModel>();
		}
		public SettingsPageViewModel SettingsPage
		{
			get
			{
				// No re-registration here, so every binding gets the same settings view model.
				return ServiceLocator.Current.GetInstance<SettingsPageViewModel>();
			}
		}
		public DashboardPageViewModel DashboardPage
		{
			get
			{
				return ServiceLocator.Current.GetInstance<DashboardPageViewModel>();
			}
		}
		public CoreDataViewModel CoreData
		{
			get
			{
				return ServiceLocator.Current.GetInstance<CoreDataViewModel>();
			}
		}
		public QualificationsViewModel Qualifications
		{
			get
			{
				return ServiceLocator.Current.GetInstance<QualificationsViewModel>();
			}
		}
		public ManualCheckPageViewModel ManualCheckPage
		{
			get
			{
				return ServiceLocator.Current.GetInstance<ManualCheckPageViewModel>();
			}
		}
	}
}
