/*
 * Checks through reflection that each public StageData property raises PropertyChanged with its
 * own name once per real change and stays silent when set to the same value, and that each binding
 * in MainWindow.xaml names a StageData property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using MesoScopeUI;
using Xunit;

namespace MesoScopeUI.Tests
{
   public class StageDataTests
   {
      [Fact]
      public void EveryPropertyNotifiesItsOwnNameOnlyWhenItChanges()
      {
         var data = new StageData();
         var raised = new List<string>();
         data.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

         foreach (PropertyInfo property in typeof(StageData).GetProperties())
         {
            object current = property.GetValue(data);
            // Bools are flipped; any other property gets a string, since null becomes "1" and
            // "abc" becomes "abc1".
            object changed = property.PropertyType == typeof(bool) ? !(bool)current : (object)(current + "1");

            raised.Clear();
            property.SetValue(data, changed);
            Assert.Equal(new[] { property.Name }, raised);

            raised.Clear();
            // Repeating the same value must raise nothing.
            property.SetValue(data, changed);
            Assert.Empty(raised);
         }
      }

      [Fact]
      public void EveryBindingInMainWindowNamesAStageDataProperty()
      {
         string xaml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "MainWindow.xaml"));
         // Captures only the word right after {Binding.
         MatchCollection bindings = Regex.Matches(xaml, @"\{Binding\s+(\w+)");

         // Stops a vacuous pass when nothing matches.
         Assert.NotEmpty(bindings);
         foreach (Match binding in bindings)
         {
            string name = binding.Groups[1].Value;
            Assert.True(typeof(StageData).GetProperty(name) != null, name + " is not a property of StageData");
         }
      }
   }
}
