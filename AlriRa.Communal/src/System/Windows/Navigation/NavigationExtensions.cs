/*
 * Empties a navigation window's journal. The back stack is cleared through the public
 * RemoveBackEntry, and the forward stack through a non-public ClearForwardStack method that is
 * reached through a delegate compiled once.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Windows.Navigation;

/// <summary>
/// 提供用于扩展导航的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class NavigationExtensions
{
	/// <summary>
	/// Evaluates navigationService.JournalScope.Journal and calls ClearForwardStack on it,
	/// returning that call's bool result.
	/// </summary>
	private static readonly Func<NavigationService, bool> clearForwardStackCaller;

	/// <summary>
	/// The expression tree is built and compiled once. Both properties and the method are
	/// non-public and found by name, so a missing member fails when the type is initialised.
	/// </summary>
	static NavigationExtensions()
	{
		PropertyInfo journalScope = typeof(NavigationService).GetProperty("JournalScope", BindingFlags.Instance | BindingFlags.NonPublic)!;
		PropertyInfo journal = journalScope.PropertyType.GetProperty("Journal", BindingFlags.Instance | BindingFlags.NonPublic)!;
		ParameterExpression p1_Source = System.Linq.Expressions.Expression.Parameter(typeof(NavigationService), "navigationService");
		clearForwardStackCaller = System.Linq.Expressions.Expression.Lambda<Func<NavigationService, bool>>(
			System.Linq.Expressions.Expression.Call(
				System.Linq.Expressions.Expression.MakeMemberAccess(
					System.Linq.Expressions.Expression.MakeMemberAccess(
						p1_Source,
						journalScope),
					journal),
				journal.PropertyType.GetMethod("ClearForwardStack", BindingFlags.Instance | BindingFlags.NonPublic)!),
			"ClearForwardStack",
			false,
			new[] { p1_Source }).Compile();
	}

	[DebuggerStepThrough]
	public static void ClearStack(this NavigationWindow navigationWindow)
	{
		ClearBackStack(navigationWindow);
		ClearForwardStack(navigationWindow);
	}

	/// <summary>
	/// RemoveBackEntry returns null once no back entry remains, so the loop runs until the back
	/// stack is empty and stops at once on an empty one.
	/// </summary>
	[DebuggerStepThrough]
	public static void ClearBackStack(this NavigationWindow navigationWindow) { while (navigationWindow.RemoveBackEntry() is not null); }

	/// <summary>
	/// Goes through the window's NavigationService, so it clears the same journal as the overload
	/// below.
	/// </summary>
	[DebuggerStepThrough]
	public static bool ClearForwardStack(this NavigationWindow navigationWindow) => clearForwardStackCaller.Invoke(navigationWindow.NavigationService);

	[DebuggerStepThrough]
	public static bool ClearForwardStack(this NavigationService navigationService) => clearForwardStackCaller.Invoke(navigationService);
}
