/*
 * Name-to-value pairs that SmartRequest's makeString joins into a form-encoded POST body.
 */
using System.Collections.Generic;

namespace JalraDex
{
  public class PostParams : Dictionary<string, object>
  {
    public PostParams()
    {

    }
  }
}
