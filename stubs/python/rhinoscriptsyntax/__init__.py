# Stand-in of the host's rhinoscriptsyntax package: a few plain functions over the host SDK.
from .application import *
from .utility import *
