/* Stand-in for the DorlelinPackage native library: it holds the operator
 * offset of the package, which HALCON sets when it loads the package. */

static int offset = -1;

int HDorlelinPackageGetOffset(void)
{
  return offset;
}

void HDorlelinPackageSetOffset(int value)
{
  offset = value;
}
