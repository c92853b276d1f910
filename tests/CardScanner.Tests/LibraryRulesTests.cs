/*
 * Pins down three behaviours of the referenced libraries through direct calls, with no app setup:
 * when the update checker reports a newer version, how the generic converter falls back to
 * defaults, and how a check-in request is built from an employee and a stored time.
 */
using HRMobileAPIs.DTO.HRAPI;
using HRMobileAPIs.Entities;
using HRMobileLib;
using HRMobileLib.Core;
using Xunit;

namespace CardScanner.Tests;

// Rules of the two libraries that the update check (job 29) and every check-in (jobs 7, 8, 13) rest on.
public class LibraryRulesTests
{
    /// <summary>
    /// True only when the first version is lower. 1.10 against 1.9 gives false, so the parts are
    /// compared as numbers and not as text. A blank current version gives false.
    /// </summary>
    [Theory]
    [InlineData("1.0.0", "1.0.1", true)]
    [InlineData("1.10.0", "1.9.0", false)]
    [InlineData("1.0.0", "1.0.0", false)]
    [InlineData("2", "3.0", false)]
    [InlineData("", "1.0", false)]
    public void CompareAppVersions_IsTrueOnlyWhenCurrentIsOlder(string current, string latest, bool expected)
    {
        Assert.Equal(expected, new AppUpdateChecker().CompareAppVersions(current, latest));
    }

    [Fact]
    public void GetValueGeneric_ConvertsAndDefaultsOnNullOrBadCast()
    {
        Assert.Equal(42, Lib.GetValueGeneric<int, string>("42"));
        Assert.Equal(0, Lib.GetValueGeneric<int, string>(null));
        Assert.Null(Lib.GetValueGeneric<string, object>(new object[0]));
        // Input that is not a number is not defaulted: it throws FormatException. Null, by
        // contrast, gives the type's default.
        Assert.Throws<FormatException>(() => Lib.GetValueGeneric<int, string>("x"));
    }

    [Fact]
    public void CheckInOutRequest_BlanksEmptyCompanyAndEmployeeIdsAndKeepsStoredDate()
    {
        var stored = new DateTime(2026, 1, 2, 8, 30, 0);
        var request = new CheckInOutRequest(new Employee { id = "1", CMPID = "", EMPID = "7" }, stored, 2);
        Assert.Null(request.CMPID);
        Assert.Equal("7", request.EMPID);
        Assert.Equal(stored, request.dt);
        Assert.Equal(2, request.CFR);
    }
}
