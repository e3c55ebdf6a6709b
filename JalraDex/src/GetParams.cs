/*
 * Name-to-value pairs that SmartRequest's makeString joins into a URL query string.
 */
using System.Collections.Generic;

namespace JalraDex
{
  public class GetParams : Dictionary<string, object>
  {
    public GetParams()
    {

    }
  }
}
