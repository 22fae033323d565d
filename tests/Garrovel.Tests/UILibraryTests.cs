/*
 * Checks that TryCatchHelper's Invoke overloads turn a thrown exception into a failure result
 * instead of letting it propagate, and that the shared function point agent answers lookups
 * against a new test project's module.
 */
using System;
using Garrovel.FunctionPointAgent;
using Garrovel.UILibrary;
using Xunit;

namespace Garrovel.Tests
{
    public class UILibraryTests
    {
        [Fact]
        public void TryCatchHelperReportsAnExceptionAsTheFailureValue()
        {
            var helper = new TryCatchHelper();

            Assert.True(helper.Invoke(() => { }));
            // Action overloads report completion as a bool: true when the delegate returns, false
            // when it throws.
            Assert.False(helper.Invoke<string, int>((a, b) => throw new InvalidOperationException(), "a", 1));
            Assert.Equal(3, helper.Invoke(s => s.Length, "abc"));
            // Func overloads pass back the delegate's result, or null for a string result when it
            // throws.
            Assert.Null(helper.Invoke<string>(() => throw new InvalidOperationException()));
        }

        [Fact]
        public void FunctionPointsComeFromTheModulesDriveModel()
        {
            var project = new TestProject();
            var agent = FunctionPointAgentContainer.FunctionPointAgent;

            Assert.True(agent.HasFunctionPoint(project.Module.Guid, "53c2fc15-9dc1-4261-b40a-b66a8e38e766"));
            Assert.False(agent.HasFunctionPoint(project.Module.Guid, "00000000-0000-0000-0000-000000000000"));
            // A module id that doesn't match gives false, even with the point id accepted above.
            Assert.False(agent.HasFunctionPoint("unknown module", "53c2fc15-9dc1-4261-b40a-b66a8e38e766"));
        }
    }
}
