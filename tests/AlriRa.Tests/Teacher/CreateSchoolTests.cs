/*
 * Reads the stage-and-grade tree and an error answer through the shared HTTP helpers, checking how
 * RequestResult and Stage deserialize. The stub hands out its two answers in turn to two requests
 * on the same path. The first is a 200 with one stage holding two grades; the second is a 500.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using AlriRa.Teacher.Models.LoginRegister;

namespace AlriRa.Tests.Teacher;

public class CreateSchoolTests
{
    [Fact]
    public async Task The_stages_to_choose_from_load_as_a_tree_and_an_error_answer_gives_none()
    {
        using var server = new HttpStub(
            (200, """{"code":200,"message":"ok","data":[{"id":1,"name":"小学","tagId":"10","children":[{"id":2,"name":"一年级","tagId":"11"},{"id":3,"name":"二年级","tagId":"12","children":null}]}]}"""),
            (500, """{"code":500,"message":"服务不可用"}"""));
        using var http = new HttpClient();

        // The shape CreateSchoolDialog.OnRefresh asks Tag.GetGrades for.
        var stages = await http.GetAsync<RequestResult<ReadOnlyCollection<Stage>>>(server.Url + "stage/grade/list");
        var failed = await http.GetAsync<RequestResult<ReadOnlyCollection<Stage>>>(server.Url + "stage/grade/list");

        Stage primary = Assert.Single(stages.Data);
        Assert.Equal(("小学", "10"), (primary.Name, primary.TagID));
        Assert.Equal(new[] { "11", "12" }, primary.Children.Select(grade => grade.TagID));
        // A grade without children (missing or null) still has an empty list to walk.
        Assert.All(primary.Children, grade => Assert.Empty(grade.Children));
        // The 500 answer reports failure through IsSuccess and carries the server's message
        // unchanged.
        Assert.False(failed.IsSuccess);
        Assert.Equal("服务不可用", failed.Message);
    }
}
